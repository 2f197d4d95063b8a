/*
 * Holds loaded game content in in-memory lookup tables keyed by ID, level, enum value or string,
 * so other code can fetch a record by key once loading is done. The constructor creates each table
 * empty, a loader method per content type copies records from an IEnumerable into its table, and
 * Clear empties the tables again. Most loaders skip null records and use Dictionary.Add, so a
 * repeated key throws ArgumentException and ends that load, with records added before it kept. A
 * few loaders group records into per-key lists or nested per-floor tables, and a few let the first
 * or the last record for a key win.
 */
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using LevelEditor.Core;

namespace CombatSystem.Content{
	/// <summary>
	/// Loaders only add to the tables and nothing here removes single entries, so running an
	/// Add-based loader a second time without Clear throws on the first key already present.
	/// </summary>
	public class ContentDataStorage : IContentDataStorage{
		/// <summary>
		/// Spell records keyed by SpellID, filled by InitializeSpellData.
		/// </summary>
		public Dictionary<int, ISpellData> SpellDatas { get; protected set; }
		/// <summary>
		/// The three buff tables are get-only, so they keep the instances the constructor makes;
		/// only their contents change, through the buff loaders and Clear.
		/// </summary>
		public Dictionary<int, IBuffData> BuffDatas { get; }
		public Dictionary<int, IBuffConditionData> BuffConditionDatas { get; }
		public Dictionary<int, IBuffEffectData> BuffEffectDatas { get; }
		public Dictionary<int, IEquipmentData> EquipmentDataDatas { get; protected set; }
		public Dictionary<int, ICharacterData> CharacterDatas { get; protected set; }
		public Dictionary<int, IVfxData> VfxDatas { get; protected set; }
		public Dictionary<int, IProjectileData> ProjectileDatas { get; protected set; }
		public Dictionary<int, IEquipmentGraphicData> EquipmentGraphicDatas { get; protected set; }
		public Dictionary<int, IStatDefinition> StatDefinitionDatas { get; protected set; }
		public Dictionary<int, ICharacterStatsData> CharacterBaseStatsData { get; protected set; }
		public Dictionary<int, IMonsterData> MonsterDatas { get; protected set; }
		public Dictionary<int, IMonsterStatModifier> MonsterStatModifiers { get; protected set; }
		/// <summary>
		/// Keyed by uint rather than int, matching the Level value the monster strength loader
		/// reads from each record.
		/// </summary>
		public Dictionary<uint, IMonsterStrength> MonsterStrengthConfigs { get; protected set; }
		public Dictionary<int, ISfxData> SfxDatas { get; protected set; }
		public Dictionary<int, ISfxPlayData> SfxPlayDatas { get; protected set; }
		public Dictionary<int, ICameraSettings> CameraSettings { get; protected set; }
		public Dictionary<int, IHudConfig> HudConfigs { get; protected set; }
		public Dictionary<int, IDungeonBuffConfig> DungeonBuffConfigs { get; protected set; }
		public Dictionary<int, ITierBuffPriorityConfig> TierPriorityConfigs { get; protected set; }
		public Dictionary<int, IStatAddedConfig> StatAddedConfigs { get; protected set; }
		public Dictionary<int, LevelEditor.Core.IDungeonConfig> DungeonConfigs { get; protected set; }
		public Dictionary<int, LevelEditor.Core.ILevelMapConfig> LevelMapConfigs { get; protected set; }
		public Dictionary<int, LevelEditor.Core.ILevelObjectGroup> LevelObjectGroupConfigs { get; protected set; }
		/// <summary>
		/// One key maps to a list because several floor records can share an ID; the loader appends
		/// them in input order.
		/// </summary>
		public Dictionary<int, List<LevelEditor.Core.IDungeonFloorConfig>> DungeonFloorConfigs { get; protected set; }
		public Dictionary<int, List<LevelEditor.Core.ILevelSpawningAreaConfig>> SpawningAreaConfigs { get; protected set; }
		public Dictionary<int, LevelEditor.Core.IPropShadowColorConfig> PropShadowConfigs { get; protected set; }
		public Dictionary<int, LevelEditor.Core.IExperiencePerFloorConfig> ExperiencePerFloorConfigs { get; protected set; }
		public Dictionary<int, IBuffAddData> SpellBuffAddDatas { get; protected set; } 
		public Dictionary<int, IDungeonThemeConfig> DungeonThemeConfigs { get; protected set; }
        public Dictionary<int, IEnvironmentLightConfig> EnvironmentLightConfig { get; protected set; }
        /// <summary>
        /// Each value is a new list copied from one level-up collection and filed under its first
        /// element's objUpgradeId.
        /// </summary>
        public Dictionary<int, List<ILevelUpData>> LevelupData { get; protected set; }
        public Dictionary<int, IPerkData> PerkData { get; protected set; }
        public Dictionary<int, IRarityData> RarityData { get; protected set; }
        public Dictionary<int, List<IRarityUpData>> RarityUpData { get; protected set; }
        public Dictionary<int, IAdventureConfig> AdventureConfigs { get; protected set; }
        public Dictionary<int, IDungeonRewardConfig> DungeonRewardConfig { get; protected set; }
        public Dictionary<int, IMedalRankConfig> MedalRankConfig { get; protected set; }
        public Dictionary<int, IGameItem> GameItemConfig { get; protected set; }
        public Dictionary<int, List<IAdventureMode1AdditionalConfig>> AdditionalMode1Configs { get; protected set; }
        public Dictionary<int, IBackgroundMusicConfig> BackgroundMusics { get; set; }
        public Dictionary<int, IGameplayMusicThemeConfig> GameplayMusicThemes { get; set; }
        public Dictionary<int, ILevelUpIngameData> LevelUpIngameDatas { get; set; }
        /// <summary>
        /// Nested table: the outer key is a dungeon ID taken from the first entry of a collection,
        /// the inner key is each entry's floor number.
        /// </summary>
        public Dictionary<int, Dictionary<int, ICoinDropableData>> CoinDropableDatas { get; set; }
        public Dictionary<int, IHeartDropableData> HeartDropableDatas { get; set; }
        public Dictionary<int, IForestDealderData> ForestDealerDatas { get; set; }
        public Dictionary<int, List<IEquipLevelUpData>> EquipLevelupData { get; set; }
        public Dictionary<int, List<IEquipRarityUpData>> EquipRarityUpData { get; set; }
        public Dictionary<int, IDungeonUnlockCondition> DungeonUnlockConditions { get; set; }
        public Dictionary<int, List<IEquipDropableData>> EquipDropableDatas { get; set; }
        public Dictionary<int, Dictionary<int, IItemDropableData>> ItemDropableDatas { get; set; }
        public Dictionary<int, IFeatureUnlockConfig> FeatureLockConfigs { get; set; }
        public Dictionary<int, IAccountExpConfig> AccountExpConfigs { get; set; }
        public Dictionary<int, IDungeonReviveConfig> DungeonReviveConfigs { get; set; }
        /// <summary>
        /// Keyed by enum values rather than numeric IDs; each record supplies its own
        /// CharacterClass or AttackType as the key.
        /// </summary>
        public Dictionary<CharacterClass, CharacterClassData> CharacterClassDatas { get; set; }
        public Dictionary<AttackType, AttackTypeData> AttackTypeDatas { get; set; }
        public Dictionary<int, IItemPackData> ItemPackDatas { get; set; }
        /// <summary>
        /// String-keyed, so a record with a null Id makes Dictionary.Add throw
        /// ArgumentNullException while achievements load.
        /// </summary>
        public Dictionary<string, IAchivementData> AchivementDatas { get; set; }
        public Dictionary<int, IEquipmentSetData> EquipSetDatas { get; set; }
        public Dictionary<int, IBuffRerollPaymentConfig> BuffRerollPaymentConfigs { get; set; }
        public Dictionary<int, ISurvivalConfig> SurvivalConfigs { get; set; }
        public Dictionary<int,INFTPassiveSpellData> NftSpellPassiveDatas { get; set; }

        /// <summary>
        /// Creating every table up front lets the loaders add to any property right after
        /// construction without creating or null-checking the dictionary first.
        /// </summary>
        public ContentDataStorage()
        {
            SpellDatas = new Dictionary<int, ISpellData>();
            BuffDatas = new Dictionary<int, IBuffData>();
            BuffConditionDatas = new Dictionary<int, IBuffConditionData>();
            BuffEffectDatas = new Dictionary<int, IBuffEffectData>();
            EquipmentDataDatas = new Dictionary<int, IEquipmentData>();
            CharacterDatas = new Dictionary<int, ICharacterData>();
            VfxDatas = new Dictionary<int, IVfxData>();
            ProjectileDatas = new Dictionary<int, IProjectileData>();
            EquipmentGraphicDatas = new Dictionary<int, IEquipmentGraphicData>();
            StatDefinitionDatas = new Dictionary<int, IStatDefinition>();
            CharacterBaseStatsData = new Dictionary<int, ICharacterStatsData>();
            MonsterDatas = new Dictionary<int, IMonsterData>();
            MonsterStatModifiers = new Dictionary<int, IMonsterStatModifier>();
            MonsterStrengthConfigs = new Dictionary<uint, IMonsterStrength>();
            SfxDatas = new Dictionary<int, ISfxData>();
            SfxPlayDatas = new Dictionary<int, ISfxPlayData>();
            CameraSettings = new Dictionary<int, ICameraSettings>();
            HudConfigs = new Dictionary<int, IHudConfig>();
            DungeonBuffConfigs = new Dictionary<int, IDungeonBuffConfig>();
            TierPriorityConfigs = new Dictionary<int, ITierBuffPriorityConfig>();
            StatAddedConfigs = new Dictionary<int, IStatAddedConfig>();
            DungeonConfigs = new Dictionary<int, LevelEditor.Core.IDungeonConfig>();
            LevelMapConfigs = new Dictionary<int, LevelEditor.Core.ILevelMapConfig>();
            LevelObjectGroupConfigs = new Dictionary<int, LevelEditor.Core.ILevelObjectGroup>();
            DungeonFloorConfigs = new Dictionary<int, List<LevelEditor.Core.IDungeonFloorConfig>>();
            SpawningAreaConfigs = new Dictionary<int, List<LevelEditor.Core.ILevelSpawningAreaConfig>>();
            PropShadowConfigs = new Dictionary<int, LevelEditor.Core.IPropShadowColorConfig>();
            ExperiencePerFloorConfigs = new Dictionary<int, LevelEditor.Core.IExperiencePerFloorConfig>();
            SpellBuffAddDatas = new Dictionary<int, IBuffAddData>();
            DungeonThemeConfigs = new Dictionary<int, IDungeonThemeConfig>();
            EnvironmentLightConfig = new Dictionary<int, IEnvironmentLightConfig>();
            LevelupData = new Dictionary<int, List<ILevelUpData>>();
            PerkData = new Dictionary<int, IPerkData>();
            RarityData = new Dictionary<int, IRarityData>();
            RarityUpData = new Dictionary<int, List<IRarityUpData>>();
            AdventureConfigs = new Dictionary<int, IAdventureConfig>();
            GameItemConfig = new Dictionary<int, IGameItem>();
            DungeonRewardConfig = new Dictionary<int, IDungeonRewardConfig>();
            MedalRankConfig = new Dictionary<int, IMedalRankConfig>();
            AdditionalMode1Configs = new Dictionary<int, List<IAdventureMode1AdditionalConfig>>();
            BackgroundMusics = new Dictionary<int, IBackgroundMusicConfig>();
            GameplayMusicThemes = new Dictionary<int, IGameplayMusicThemeConfig>();
            LevelUpIngameDatas = new Dictionary<int, ILevelUpIngameData>();
            CoinDropableDatas = new Dictionary<int, Dictionary<int, ICoinDropableData>>();
            HeartDropableDatas = new Dictionary<int, IHeartDropableData>();
            ForestDealerDatas = new Dictionary<int, IForestDealderData>();
            EquipLevelupData = new Dictionary<int, List<IEquipLevelUpData>>();
            EquipRarityUpData = new Dictionary<int, List<IEquipRarityUpData>>();
            DungeonUnlockConditions = new Dictionary<int, IDungeonUnlockCondition>();
            EquipDropableDatas = new Dictionary<int, List<IEquipDropableData>>();
            ItemDropableDatas = new Dictionary<int, Dictionary<int, IItemDropableData>>();
            FeatureLockConfigs = new Dictionary<int, IFeatureUnlockConfig>();
            AccountExpConfigs = new Dictionary<int, IAccountExpConfig>();
            DungeonReviveConfigs = new Dictionary<int, IDungeonReviveConfig>();
            CharacterClassDatas = new Dictionary<CharacterClass, CharacterClassData>();
            AttackTypeDatas = new Dictionary<AttackType, AttackTypeData>();
            ItemPackDatas = new Dictionary<int, IItemPackData>();
            AchivementDatas = new Dictionary<string, IAchivementData>();
            EquipSetDatas = new Dictionary<int, IEquipmentSetData>();
            BuffRerollPaymentConfigs = new Dictionary<int, IBuffRerollPaymentConfig>();
            SurvivalConfigs = new Dictionary<int, ISurvivalConfig>();
            NftSpellPassiveDatas = new Dictionary<int, INFTPassiveSpellData>();
            
        }

        /// <summary>
        /// Base stats are keyed by character ID, so one stats record per character; a null record
        /// is skipped and a second record with the same CharID throws.
        /// </summary>
        public void InitializeCharacterBaseStat(IEnumerable<ICharacterStatsData> datas)
		{
			foreach (var dt in datas)
			{
                if (dt == null) continue;
				CharacterBaseStatsData.Add(dt.CharID,dt);
			}
		}

		public void InitializeStatDefinition(IEnumerable<IStatDefinition> datas)
		{
			foreach (var dt in datas)
			{
				// No null check is made before reading ID, so a null element throws
				// NullReferenceException and ends the load.
				StatDefinitionDatas.Add(dt.ID,dt);
			}
		}

		public void InitializeHudConfig(IEnumerable<IHudConfig> datas)
		{
			foreach (var data in datas)
			{
				// HUD configs keyed by HudID; null entries are skipped.
				if (data != null) HudConfigs.Add(data.HudID, data);
			}
		}

		public void InitializeExperiencePerFloorConfig(IEnumerable<IExperiencePerFloorConfig> datas)
		{
			foreach (var dt in datas)
			{
				// One experience config per ID; a repeat throws.
				if (dt != null) ExperiencePerFloorConfigs.Add(dt.ID,dt);	
			}
		}

		public void InitializeStatAddedConfig(IEnumerable<IStatAddedConfig> datas)
		{
			foreach (var dt in datas)
			{
				if (dt != null) StatAddedConfigs.Add(dt.ID,dt);	
			}
		}

		public void InitializeDungeonBuffConfig(IEnumerable<IDungeonBuffConfig> datas)
		{
			foreach (var dt in datas)
			{
				// Keyed by BuffID rather than a separate config ID, so one dungeon buff config per
				// buff.
				if (dt != null) DungeonBuffConfigs.Add(dt.BuffID,dt);
			}
		}

		public void InitializeTierBuffConfig(IEnumerable<ITierBuffPriorityConfig> datas)
		{
			foreach (var dt in datas)
			{
				// Keyed by Tier, so each tier value has one priority config.
				if (dt != null) TierPriorityConfigs.Add(dt.Tier,dt);
			}
		}

		public void InitializeCameraSettings(IEnumerable<ICameraSettings> datas)
		{
			foreach (var dt in datas)
			{
				// Camera settings keyed by CameraID.
				if (dt != null) CameraSettings.Add(dt.CameraID,dt);	
			}
		}

		public void InitializePropShadowConfig(IEnumerable<IPropShadowColorConfig> datas)
		{
			foreach (var dt in datas)
			{
				// Shadow colours keyed by ThemeID, one per theme.
				if (dt != null) PropShadowConfigs.Add(dt.ThemeID,dt);	
			}
		}

		public void InitializeDungeonConfig(IEnumerable<IDungeonConfig> datas)
		{
			foreach (var dt in datas)
			{
				
				// Dungeon configs keyed by ID; the floor lists for a dungeon live in
				// DungeonFloorConfigs.
				if (dt != null) DungeonConfigs.Add(dt.ID, dt);
			}
		}

		public void InitializeMonsterStrengthConfig(IEnumerable<IMonsterStrength> datas)
		{
			foreach (var dt in datas)
			{
                if (dt != null)
                {
                    // The record's Level becomes the uint key; a repeated level throws.
                    MonsterStrengthConfigs.Add(dt.Level,dt);
                }
			
			}
		}

		public void InitializeMonsterStatModifier(IEnumerable<IMonsterStatModifier> datas)
		{
			foreach (var dt in datas)
			{
				if (dt != null)
				{
					// Stat modifiers keyed by ID.
					MonsterStatModifiers.Add(dt.ID,dt);
				}
				
			}
		}

		public void InitializeMonsterData(IEnumerable<IMonsterData> datas)
		{
			foreach (var dt in datas)
			{
				if (dt != null)
				{
					// Monster records keyed by ID; a repeat throws.
					MonsterDatas.Add(dt.ID,dt);
				}
				
			}
		}

		/// <summary>
		/// Groups spawning areas by SpawningGroupID: the first record of a group creates a
		/// one-element list and later ones append, so records in groups 3, 3, 5 give {3: [first,
		/// second], 5: [third]} with input order kept inside each list.
		/// </summary>
		public void InitializeSpawningAreaConfig(IEnumerable<ILevelSpawningAreaConfig> datas)
		{
			foreach (var dt in datas)
			{
				if (dt != null)
				{
					if (SpawningAreaConfigs.ContainsKey(dt.SpawningGroupID))
					{
						SpawningAreaConfigs[dt.SpawningGroupID].Add(dt);
					}
					else
					{
						SpawningAreaConfigs.Add(dt.SpawningGroupID,new List<ILevelSpawningAreaConfig>(){dt});
					}
				}
			}
		}

		/// <summary>
		/// Same append-or-create grouping as the spawning areas, keyed by the record's ID, so
		/// repeated IDs collect into one list instead of throwing.
		/// </summary>
		public void InitializeDungeonFloorConfig(IEnumerable<IDungeonFloorConfig> datas)
		{
			foreach (var dt in datas)
			{
				if (dt != null)
				{
					if (DungeonFloorConfigs.ContainsKey(dt.ID))
					{
						DungeonFloorConfigs[dt.ID].Add(dt);
					}
					else
					{
						DungeonFloorConfigs.Add(dt.ID,new List<IDungeonFloorConfig>(){dt});
					}
				}
			}
		}

		public void InitializeLevelObjectGroup(IEnumerable<LevelEditor.Core.ILevelObjectGroup> datas)
		{
			foreach (var dt in datas)
			{
				if (dt != null)
				{
					// Object groups keyed by GroupID.
					LevelObjectGroupConfigs.Add(dt.GroupID,dt);
				}
			}
		}

		public void InitializeLevelMapConfig(IEnumerable<LevelEditor.Core.ILevelMapConfig> datas)
		{
			foreach (var dt in datas)
			{
				if (dt != null)
				{
					// Map configs keyed by MapID.
					LevelMapConfigs.Add(dt.MapID,dt);
				}
			}
		}

		public void InitializeProjectileData(IEnumerable<IProjectileData> datas)
		{
			foreach (var data in datas)
			{
				// Projectile records keyed by ProjectileID.
				if(data!=null)ProjectileDatas.Add(data.ProjectileID,data);
			}
		}

		public void InitializeSfxData(IEnumerable<ISfxData> datas)
		{
			foreach (var data in datas)
			{
				// Sound effect records keyed by SfxID; SfxPlayDatas is loaded separately by its
				// own ID.
				if(data!=null)SfxDatas.Add(data.SfxID,data);
			}
		}

		public void InitializeBackgroundMusicConfig(IEnumerable<IBackgroundMusicConfig> configs)
		{
			foreach (var data in configs)
			{
				// Background music configs keyed by ID; a repeat throws.
				if(data!=null)BackgroundMusics.Add(data.ID,data);
			}
		}

		public void InitializeGameplayMusicThemeConfig(IEnumerable<IGameplayMusicThemeConfig> data)
		{
			foreach (var dt in data)
			{
				if (dt != null)
				{
					// Music theme configs keyed by ID.
					GameplayMusicThemes.Add(dt.ID,dt); 
				}
			}
		}

		public void InitializeSfxPlayData(IEnumerable<ISfxPlayData> datas)
		{
			foreach (var data in datas)
			{
				if(data!=null)SfxPlayDatas.Add(data.ID,data);
			}
		}

		public void InitializeVfxData(IEnumerable<IVfxData> datas)
		{
			foreach (var data in datas)
			{
				// Visual effect records keyed by VfxID.
				if(data!=null)VfxDatas.Add(data.VfxID,data);
			}
		}


		/// <summary>
		/// The only loader here where the first record for a key wins: a later record with the same
		/// CharID is ignored, neither throwing nor overwriting.
		/// </summary>
		public void InitializeCharacterData(IEnumerable<ICharacterData> datas)
		{

			foreach (var data in datas)
			{
                if(data==null)continue;
			        
                if (!CharacterDatas.ContainsKey(data.CharID)) CharacterDatas.Add(data.CharID, data);
				
			}
		}

		public void InitializeEquipmentData(IEnumerable<IEquipmentData> datas)
		{
			foreach (var data in datas)
			{
				// Equipment records keyed by ID; graphics for equipment go to a separate table.
				if(data!=null)EquipmentDataDatas.Add(data.ID,data);
			}
		}

		public void InitializeGraphicData(IEnumerable<IEquipmentGraphicData> datas)
		{
			foreach (var data in datas)
			{
				if(data!=null)EquipmentGraphicDatas.Add(data.ID,data);
			}
		}

		public void InitializeSpellData(IEnumerable<ISpellData> datas)
		{
			foreach (var data in datas)
			{
				// A repeated SpellID throws and stops the rest of the spell list from loading.
				if(data!=null)SpellDatas.Add(data.SpellID,data);
			}
		}

		/// <summary>
		/// Buff records keyed by ID; like the condition and effect loaders below, a repeated ID
		/// throws, so each of these tables can be filled once between Clear calls.
		/// </summary>
		public void OnBuffDataLoaded(IEnumerable<IBuffData> datas)
		{
			foreach (var data in datas)
			{
				if (data != null) BuffDatas.Add(data.ID, data);
			}
		}

		public void OnBuffConditionDataLoaded(IEnumerable<IBuffConditionData> datas)
		{
			foreach (var data in datas)
			{
				if (data != null) BuffConditionDatas.Add(data.ID, data);
			}
		}

		public void OnBuffEffectDataLoaded(IEnumerable<IBuffEffectData> datas)
		{
			foreach (var data in datas)
			{
				if (data != null) BuffEffectDatas.Add(data.ID, data);
			}
		}

		public void InitializeSpellBuffAddData(IEnumerable<IBuffAddData> datas)
		{
			foreach (var data in datas)
			{
				// Buff-add records keyed by ID.
				if (data != null) SpellBuffAddDatas.Add(data.ID, data);
			}
		}

		public void InitializeDungeonThemeConfig(IEnumerable<IDungeonThemeConfig> datas)
		{
			foreach (var dt in datas)
			{
				// Theme configs keyed by ID.
				if (dt != null) DungeonThemeConfigs.Add(dt.ID,dt);	
			}
		}

		public void InitializeEnvironmentLightConfig(IEnumerable<IEnvironmentLightConfig> datas)
		{
			foreach (var dt in datas)
			{
				// Light configs keyed by ID.
				if (dt != null) EnvironmentLightConfig.Add(dt.ID,dt);	
			}
		}

		public void InitPerkData(IEnumerable<IPerkData> datas)
        {
			foreach (var dt in datas)
			{
				// Perk records keyed by ID.
				if (dt != null) PerkData.Add(dt.ID,dt);
			}
        }

		public void InitRarityData(IEnumerable<IRarityData> datas)
        {
			foreach (var dt in datas)
			{
				// Rarity records keyed by ID; the upgrade steps between rarities are held in
				// RarityUpData.
				if (dt != null) RarityData.Add(dt.ID,dt);
			}
        }

		/// <summary>
		/// Groups rarity-up steps by ObjUpgradeId with the append-or-create pattern, so each list
		/// holds the steps in the order they arrive.
		/// </summary>
		public void InitRarityUpData(IEnumerable<IRarityUpData> datas)
		{
			foreach (var dt in datas)
			{
				if (dt != null)
				{
					if (RarityUpData.ContainsKey(dt.ObjUpgradeId))
					{
						RarityUpData[dt.ObjUpgradeId].Add(dt);
					}
					else
					{
						RarityUpData.Add(dt.ObjUpgradeId,new List<IRarityUpData>(){dt});
					}
				}
			}
		}

		/// <summary>
		/// Each collection becomes one table entry: the key is the ObjUpgradeId of its first
		/// element and the value is a new list of all its elements, typed as the interface by
		/// ToList. The method relies on each collection having at least one element to key by.
		/// </summary>
		public void InitEquipRarityUpData(IEnumerable<EquipRarityCollectionData> datas)
		{
			foreach (var dt in datas)
			{
				if (dt != null)
				{
					// Elements whose ObjUpgradeId differs from the first element's are still
					// stored under the first element's key.
					EquipRarityUpData.Add(dt.EquipRarityUpDatas[0].ObjUpgradeId, dt.EquipRarityUpDatas.ToList<IEquipRarityUpData>());
				}
			}
		}

		public void InitializeAdventureConfig(IEnumerable<IAdventureConfig> datas)
		{
			foreach (var dt in datas)
			{
				// Adventure configs keyed by ID.
				if(dt != null )AdventureConfigs.Add(dt.ID, dt);
			}
		}

		public void InitializeDungeonRewardConfig(IEnumerable<IDungeonRewardConfig> datas)
		{
			foreach (var dt in datas)
			{
				if(dt != null )DungeonRewardConfig.Add(dt.ID, dt);
			}
		}

		public void InitializeMedalRankConfig(IEnumerable<IMedalRankConfig> datas)
		{
			foreach (var dt in datas)
			{
				// Medal rank configs keyed by ID.
				if(dt != null )MedalRankConfig.Add(dt.ID, dt);
			}
		}

		public void InitializeGameItemConfig(IEnumerable<IGameItem> datas)
		{
			foreach (var dt in datas)
			{
				// Item definitions keyed by ID; a repeat throws.
				if(dt != null )GameItemConfig.Add(dt.ID, dt);
			}
		}

		/// <summary>
		/// Groups extra mode configs by AdventureID, appending in input order.
		/// </summary>
		public void InitializeAdventureMode1AdditionalConfig(IEnumerable<IAdventureMode1AdditionalConfig> datas)
		{
			foreach (var dt in datas)
			{
				if (dt != null)
				{
					if (AdditionalMode1Configs.ContainsKey(dt.AdventureID))
					{
						AdditionalMode1Configs[dt.AdventureID].Add(dt);
					}
					else
					{
						AdditionalMode1Configs.Add(dt.AdventureID,new List<IAdventureMode1AdditionalConfig>(){dt});
					}
				}
			}
		}

		public void InitLevelUpIngameData(IEnumerable<ILevelUpIngameData> datas)
		{
			foreach (var dt in datas)
			{
				// Keyed by ChaId, so one in-game level-up record per character.
				if(dt != null )LevelUpIngameDatas.Add(dt.ChaId, dt);
			}
		}

		/// <summary>
		/// Builds one per-floor table per collection: each entry is filed under its DungeoFloor and
		/// the finished table is stored under the first entry's DungeonId. Entries (DungeonId 2,
		/// floor 1) and (2, floor 2) give CoinDropableDatas[2] = {1: first, 2: second}.
		/// </summary>
		public void InitCoinDropableData(IEnumerable<CoinDropableCollectionData> datas)
		{
			foreach (var dt in datas)
			{
				if (dt != null)
				{
					Dictionary<int, ICoinDropableData> dt1 = new Dictionary<int, ICoinDropableData>();
					foreach (var data in dt.CoinDropableDatas)
					{
						// A repeated floor throws here, before the outer Add, so that collection
						// adds nothing to CoinDropableDatas.
						dt1.Add(data.DungeoFloor,data);
					}
					// Only the first entry's DungeonId is read; entries naming another dungeon
					// still land in this table under their floor.
					CoinDropableDatas.Add(dt.CoinDropableDatas[0].DungeonId, dt1);
				}
			}
		}

		public void InitHearDropableData(IEnumerable<IHeartDropableData> datas)
		{
			foreach (var dt in datas)
			{
				// Keyed by DungeonId, so one heart drop record per dungeon.
				if(dt != null)
					HeartDropableDatas.Add(dt.DungeonId, dt);
			}
		}

		public void InitForestDealerData(IEnumerable<IForestDealderData> datas)
		{
			foreach (var dt in datas)
			{
				// Dealer records keyed by ID.
				if(dt != null)ForestDealerDatas.Add(dt.ID, dt);
			}
		}

		/// <summary>
		/// Same scheme as the equipment rarity loader: the key comes from the first element's
		/// objUpgradeId, and the value is a new list of all elements in collection order.
		/// </summary>
		public void InitLevelUpData(IEnumerable<LevelUpCollectionData> datas)
		{
			foreach (var dt in datas)
			{
				if (dt != null)
				{
					LevelupData.Add(dt.LevelUpDatas[0].objUpgradeId, dt.LevelUpDatas.ToList<ILevelUpData>()); 
				}
				
			}
		}

		public void InitEquipLevelUpData(IEnumerable<EquipLevelUpCollectionData> datas)
		{
			foreach (var dt in datas)
			{
				if (dt != null)
				{
					// Equipment level-up steps are keyed and copied the same way as the character
					// level-up collections.
					EquipLevelupData.Add(dt.EquipLevelUpDatas[0].objUpgradeId, dt.EquipLevelUpDatas.ToList<IEquipLevelUpData>());
				}
			}
		}

		public void InitializeDungeonUnlockCondition(IEnumerable<IDungeonUnlockCondition> conditions)
		{
			foreach (var dt in conditions)
			{
				if (dt != null)
				{	
					// Unlock conditions keyed by ID; a repeat throws.
					DungeonUnlockConditions.Add(dt.ID, dt);
				}
			}
		}

		/// <summary>
		/// Flattens every collection into one list per DungeonId; unlike the coin and item tables,
		/// each entry's own DungeonId picks its list, so one collection can feed several dungeons
		/// and several collections can feed one.
		/// </summary>
		public void InitEquiqDropableData(IEnumerable<EquipDropableCollectionData> conditions)
		{
			foreach (var cond in conditions)
			{
				if (cond != null)
				{
					foreach (var dt in cond.EquipDropableDatas)
					{
						if (EquipDropableDatas.ContainsKey(dt.DungeonId))
						{
							EquipDropableDatas[dt.DungeonId].Add(dt);
						}
						else
						{
							EquipDropableDatas.Add(dt.DungeonId,new List<IEquipDropableData>(){dt});
						}
					}
				}
			}
		}

		/// <summary>
		/// Mirrors the coin drop loader: an inner table by DungeoFloor, stored under the first
		/// entry's DungeonId, with a repeated floor throwing before anything is stored.
		/// </summary>
		public void InitItemDropableData(IEnumerable<ItemDropableCollectionData> conditions)
		{
			foreach (var cond in conditions)
			{
				if (cond != null)
				{
					Dictionary<int, IItemDropableData> dt1 = new Dictionary<int, IItemDropableData>();
					foreach (var data in cond.ItemDropableDatas)
					{
						dt1.Add(data.DungeoFloor,data);
					}
					ItemDropableDatas.Add(cond.ItemDropableDatas[0].DungeonId, dt1);
				}
			}
		}

		/// <summary>
		/// The last record wins: a repeated FeatureLockID overwrites the earlier config instead of
		/// throwing, so this loader can run again without Clear.
		/// </summary>
		public void InitializeFeatureLockConfig(IEnumerable<IFeatureUnlockConfig> configs)
		{
			foreach (var dt in configs)
			{
				if (dt != null)
				{
					if (FeatureLockConfigs.ContainsKey(dt.FeatureLockID))
					{
						FeatureLockConfigs[dt.FeatureLockID] = dt;
					}
					else
					{
						FeatureLockConfigs.Add(dt.FeatureLockID,dt);
					}
				}
			}
		}

		/// <summary>
		/// Keyed by Level with the same last-record-wins rule: records for levels 1, 2, 1 leave the
		/// second level-1 record in the table.
		/// </summary>
		public void InitializeAccountExp(IEnumerable<IAccountExpConfig> configs)
		{
			foreach (var dt in configs)
			{
				if (dt != null)
				{
					if (AccountExpConfigs.ContainsKey(dt.Level))
					{
						AccountExpConfigs[dt.Level] = dt;
					}
					else
					{
						AccountExpConfigs.Add(dt.Level,dt);
					}
				}
			}
		}

		/// <summary>
		/// Revive configs follow the same overwrite rule, keyed by ID.
		/// </summary>
		public void InitializeDungeonReviveConfig(IEnumerable<IDungeonReviveConfig> configs)
		{
			foreach (var dt in configs)
			{
				if (dt != null)
				{
					if (DungeonReviveConfigs.ContainsKey(dt.ID))
					{
						DungeonReviveConfigs[dt.ID] = dt;
					}
					else
					{
						DungeonReviveConfigs.Add(dt.ID,dt);
					}
				}
			}
		}

		public void InitAttackTypeData(IEnumerable<AttackTypeData> datas)
		{
			foreach (var data in datas)
			{
				if (data != null)
				{
					// Keyed by the record's AttackType enum value; a second record for the same
					// value throws.
					AttackTypeDatas.Add(data.AttackType,data);
				}
			}
		}

		public void InitCharacterClassData(IEnumerable<CharacterClassData> datas)
		{
			foreach (var data in datas)
			{
				if (data != null)
				{
					// Keyed by the record's CharacterClass enum value; a second record for the
					// same class throws.
					CharacterClassDatas.Add(data.CharacterClass,data);
				}
			}
		}

		public void InitItemPackDatas(IEnumerable<IItemPackData> datas)
		{
			foreach (var data in datas)
			{
				if (data != null)
				{
					// Item pack records keyed by ID.
					ItemPackDatas.Add(data.ID,data);
				}
			}
		}

		/// <summary>
		/// Flattens each achievement collection into one string-keyed table, so an Id repeated
		/// across collections throws just as it does within one.
		/// </summary>
		public void InitAchivementData(IEnumerable<AchivementCollectionData> datas)
		{
			foreach (var data in datas)
			{
				if (data != null)
				{
					foreach (var dt in data.AchivementDatas)
					{
						AchivementDatas.Add(dt.Id,dt);
					}
				}
			}
		}

		/// <summary>
		/// Equipment sets are flattened the same way, keyed by each set's ID across all
		/// collections.
		/// </summary>
		public void InitEquipSetData(IEnumerable<EquipmentSetDataCollection> datas)
		{
			foreach (var data in datas)
			{
				if (data != null)
				{
					foreach (var dt in data.EquipmentSetDatas)
					{
						EquipSetDatas.Add(dt.ID,dt);
					}
				}
			}
		}

		public void InitializeBuffRerollPaymentConfig(IEnumerable<IBuffRerollPaymentConfig> datas)
		{
			foreach (var dt in datas)
			{
				if (dt != null)
				{
					// Reroll payment configs keyed by ID.
					BuffRerollPaymentConfigs.Add(dt.ID, dt);
				}
			}
		}

		public void InitSurvivalConfig(IEnumerable<ISurvivalConfig> datas)
		{
			foreach (var dt in datas)
			{
				if (dt != null)
				{
					// Survival configs keyed by ID.
					SurvivalConfigs.Add(dt.ID,dt);
				}
			}
		}

		public void InitNftPassiveSpellDatas(IEnumerable<INFTPassiveSpellData> datas)
		{
			foreach (var dt in datas)
			{
				if (dt != null)
				{
					// Passive spell records keyed by ID; a repeat throws.
					NftSpellPassiveDatas.Add(dt.ID,dt);
				}
			}
		}

		/// <summary>
		/// Empties each table in place instead of replacing it, so code holding a reference to one
		/// of these dictionaries sees it empty, and the Add-based loaders can run again afterward
		/// without duplicate-key errors.
		/// </summary>
		public void Clear()
		{
			// The null-conditional calls skip a table that was set to null through a public or
			// protected setter.
			SpellDatas?.Clear();
			BuffDatas?.Clear();
			BuffConditionDatas?.Clear();
			BuffEffectDatas?.Clear();
			EquipmentDataDatas?.Clear();
			CharacterDatas?.Clear();
			VfxDatas?.Clear();
			ProjectileDatas?.Clear();
			EquipmentGraphicDatas?.Clear();
			StatDefinitionDatas?.Clear();
			CharacterBaseStatsData?.Clear();
			MonsterDatas?.Clear();
			MonsterStatModifiers?.Clear();
			MonsterStrengthConfigs?.Clear();
			SfxDatas?.Clear();
			BackgroundMusics?.Clear();
			GameplayMusicThemes?.Clear();
			SfxPlayDatas?.Clear();
			CameraSettings?.Clear();
			HudConfigs?.Clear();
			DungeonBuffConfigs?.Clear();
			TierPriorityConfigs?.Clear();
			StatAddedConfigs?.Clear();
			DungeonConfigs?.Clear();
			LevelMapConfigs?.Clear();
			LevelObjectGroupConfigs?.Clear();
			DungeonFloorConfigs?.Clear();
			SpawningAreaConfigs?.Clear();
			PropShadowConfigs?.Clear();
			ExperiencePerFloorConfigs?.Clear();
			SpellBuffAddDatas?.Clear();
			DungeonThemeConfigs?.Clear();
			EnvironmentLightConfig?.Clear();
			LevelupData?.Clear();
			PerkData?.Clear();
			RarityData?.Clear();
			RarityUpData?.Clear();
			AdventureConfigs?.Clear();
			DungeonRewardConfig?.Clear();
			MedalRankConfig?.Clear();
			GameItemConfig?.Clear();
			AdditionalMode1Configs?.Clear();
			LevelUpIngameDatas?.Clear();
			CoinDropableDatas?.Clear();
			HeartDropableDatas?.Clear();
			ForestDealerDatas?.Clear();
			EquipLevelupData?.Clear();
			EquipRarityUpData?.Clear();
			DungeonUnlockConditions?.Clear();
			EquipDropableDatas?.Clear();
			ItemDropableDatas?.Clear();
			FeatureLockConfigs?.Clear();
			AccountExpConfigs?.Clear();
			DungeonReviveConfigs?.Clear();
			AttackTypeDatas?.Clear();
			CharacterClassDatas?.Clear();
			ItemPackDatas?.Clear();
			AchivementDatas?.Clear();
			EquipSetDatas?.Clear();
			BuffRerollPaymentConfigs?.Clear();
			SurvivalConfigs?.Clear();
			NftSpellPassiveDatas.Clear();
		}
	}
}
