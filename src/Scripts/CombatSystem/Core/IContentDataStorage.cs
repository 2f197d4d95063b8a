/*
 * In-memory registry of loaded game content: sixty-two dictionaries, mostly keyed by int,
 * sixty-two loader methods that each take a sequence, and Clear. Where a value is a List or nested
 * Dictionary but the loader takes single records, as for floor, spawning area, rarity-up and
 * adventure mode entries, the loader has to group those records under their keys; the other list
 * and nested tables are fed collection record types instead. IContentDataProvider and
 * IContentManager both expose an instance as Storage.
 */
using CombatSystem.GamePlay;
using System.Collections.Generic;
using LevelEditor.Core;


namespace CombatSystem.Core
{
	public interface IContentDataStorage
	{
		/// <summary>
		/// Keys are ints unless noted below; values are the same record interfaces the loaders
		/// receive.
		/// </summary>
		Dictionary<int, ISpellData> SpellDatas { get; }

		/// <summary>
		/// Buff definitions, their conditions and their effects live in three separate tables.
		/// </summary>
		Dictionary<int, IBuffData> BuffDatas { get; }
		Dictionary<int, IBuffConditionData> BuffConditionDatas { get; }
		Dictionary<int, IBuffEffectData> BuffEffectDatas { get; }
		
		Dictionary<int, IEquipmentData> EquipmentDataDatas { get; }
		Dictionary<int, ICharacterData> CharacterDatas { get; }

		Dictionary<int, IVfxData> VfxDatas { get; }
		Dictionary<int, IProjectileData> ProjectileDatas { get; }
		Dictionary<int, IEquipmentGraphicData> EquipmentGraphicDatas { get; }
		Dictionary<int, IStatDefinition> StatDefinitionDatas { get; }
		Dictionary<int, ICharacterStatsData> CharacterBaseStatsData { get; }
		Dictionary<int, IMonsterData> MonsterDatas { get; }
		Dictionary<int, IMonsterStatModifier> MonsterStatModifiers { get; }
		/// <summary>
		/// The only table keyed by uint; IContentManager.GetMonsterStrengthConfig takes a uint
		/// level to match.
		/// </summary>
		Dictionary<uint, IMonsterStrength> MonsterStrengthConfigs { get; }
		Dictionary<int, ISfxData> SfxDatas { get; }
		Dictionary<int, ISfxPlayData> SfxPlayDatas { get; }
		Dictionary<int, ICameraSettings> CameraSettings { get; }
		Dictionary<int, IHudConfig> HudConfigs { get; }
		Dictionary<int, IDungeonBuffConfig> DungeonBuffConfigs { get; }
		Dictionary<int, ITierBuffPriorityConfig> TierPriorityConfigs { get; }
		Dictionary<int, IStatAddedConfig> StatAddedConfigs { get; }
		Dictionary<int, IDungeonConfig> DungeonConfigs { get; }
		Dictionary<int, ILevelMapConfig> LevelMapConfigs { get; }
		Dictionary<int, ILevelObjectGroup> LevelObjectGroupConfigs { get; }
		/// <summary>
		/// A List per key, so one key can hold several floor or spawning area entries;
		/// IContentManager.GetDungeonFloorConfig takes both an id and a dungeonId, and
		/// GetAreaConfigs returns a whole list for a group ID.
		/// </summary>
		Dictionary<int, List<IDungeonFloorConfig>> DungeonFloorConfigs { get; }
		Dictionary<int, List<ILevelSpawningAreaConfig>> SpawningAreaConfigs { get; }
		Dictionary<int, IPropShadowColorConfig> PropShadowConfigs { get; }
		Dictionary<int, IExperiencePerFloorConfig> ExperiencePerFloorConfigs { get; }
		Dictionary<int, IBuffAddData> SpellBuffAddDatas { get; }
		Dictionary<int, IDungeonThemeConfig> DungeonThemeConfigs { get; }
		Dictionary<int, IEnvironmentLightConfig> EnvironmentLightConfig { get; }
		/// <summary>
		/// Also list-valued per key, like RarityUpData, EquipLevelupData and EquipRarityUpData
		/// further down.
		/// </summary>
		Dictionary<int, List<ILevelUpData>> LevelupData { get; }
		Dictionary<int, IPerkData> PerkData { get; }
		Dictionary<int, IRarityData> RarityData { get; }
		Dictionary<int, List<IRarityUpData>> RarityUpData { get; }
		Dictionary<int, IAdventureConfig> AdventureConfigs { get; }
		Dictionary<int, IDungeonRewardConfig> DungeonRewardConfig { get; }
		Dictionary<int, IMedalRankConfig> MedalRankConfig { get; }
		Dictionary<int, IGameItem> GameItemConfig { get; }
		Dictionary<int, List<IAdventureMode1AdditionalConfig>> AdditionalMode1Configs { get; }
		Dictionary<int, IBackgroundMusicConfig> BackgroundMusics { get; }
		Dictionary<int, IGameplayMusicThemeConfig> GameplayMusicThemes { get; }
		Dictionary<int, ILevelUpIngameData> LevelUpIngameDatas { get; }
		/// <summary>
		/// Two-level table, so reading one ICoinDropableData takes two int keys, as in
		/// CoinDropableDatas[a][b]; ItemDropableDatas has the same shape.
		/// </summary>
		Dictionary<int, Dictionary<int,ICoinDropableData>> CoinDropableDatas { get; }
		Dictionary<int, IHeartDropableData> HeartDropableDatas { get; }
		Dictionary<int, IForestDealderData> ForestDealerDatas { get; }
		Dictionary<int, List<IEquipLevelUpData>> EquipLevelupData { get; }
		Dictionary<int, List<IEquipRarityUpData>> EquipRarityUpData { get; }
		Dictionary<int, IDungeonUnlockCondition> DungeonUnlockConditions { get; }
		/// <summary>
		/// From here to NftSpellPassiveDatas the tables also have setters, so they can be replaced
		/// whole, while those above are get-only.
		/// </summary>
		Dictionary<int, List<IEquipDropableData>> EquipDropableDatas { get; set; }
		Dictionary<int, Dictionary<int, IItemDropableData>> ItemDropableDatas { get; set; }
		Dictionary<int, IFeatureUnlockConfig> FeatureLockConfigs { get; set; }
		Dictionary<int, IAccountExpConfig> AccountExpConfigs { get; set; }
		Dictionary<int, IDungeonReviveConfig> DungeonReviveConfigs { get; set; }
		/// <summary>
		/// Keyed by the CharacterClass and AttackType enums, with CharacterClassData and
		/// AttackTypeData as value types.
		/// </summary>
		Dictionary<CharacterClass, CharacterClassData> CharacterClassDatas { get; set; }
		Dictionary<AttackType, AttackTypeData> AttackTypeDatas { get; set; }
		Dictionary<int, IItemPackData> ItemPackDatas { get; set; }
		/// <summary>
		/// Achievement records are keyed by string rather than int.
		/// </summary>
		Dictionary<string, IAchivementData> AchivementDatas { get; set; }
		Dictionary<int, IEquipmentSetData> EquipSetDatas { get; set; }
		Dictionary<int, IBuffRerollPaymentConfig> BuffRerollPaymentConfigs { get; set; }
		Dictionary<int, ISurvivalConfig> SurvivalConfigs { get; set; }
		Dictionary<int, INFTPassiveSpellData> NftSpellPassiveDatas { get; set; }

		/// <summary>
		/// All loaders return void and take a sequence; the signatures fix no order between them.
		/// </summary>
		void InitializeCharacterBaseStat(IEnumerable<ICharacterStatsData> datas);
		void InitializeStatDefinition(IEnumerable<IStatDefinition> datas);
		void InitializeHudConfig(IEnumerable<IHudConfig> datas);
		void InitializeExperiencePerFloorConfig(IEnumerable<IExperiencePerFloorConfig> datas);
		void InitializeStatAddedConfig(IEnumerable<IStatAddedConfig> datas);
		void InitializeDungeonBuffConfig(IEnumerable<IDungeonBuffConfig> datas);
		void InitializeTierBuffConfig(IEnumerable<ITierBuffPriorityConfig> datas);
		void InitializeCameraSettings(IEnumerable<ICameraSettings> datas);
		void InitializePropShadowConfig(IEnumerable<IPropShadowColorConfig> datas);
		void InitializeDungeonConfig(IEnumerable<IDungeonConfig> datas);
		void InitializeMonsterStrengthConfig(IEnumerable<IMonsterStrength> datas);
		void InitializeMonsterStatModifier(IEnumerable<IMonsterStatModifier> datas);
		void InitializeMonsterData(IEnumerable<IMonsterData> datas);
		void InitializeSpawningAreaConfig(IEnumerable<ILevelSpawningAreaConfig> datas);
		/// <summary>
		/// Receives single IDungeonFloorConfig records although DungeonFloorConfigs holds a List
		/// per key, so entries sharing a key end up in one list; InitializeSpawningAreaConfig works
		/// on the same shape.
		/// </summary>
		void InitializeDungeonFloorConfig(IEnumerable<IDungeonFloorConfig> datas);
		void InitializeLevelObjectGroup(IEnumerable<ILevelObjectGroup> datas);
		void InitializeLevelMapConfig(IEnumerable<ILevelMapConfig> datas);
		void InitializeProjectileData(IEnumerable<IProjectileData> datas);
		void InitializeSfxData(IEnumerable<ISfxData> datas);
		void InitializeSfxPlayData(IEnumerable<ISfxPlayData> datas);
		void InitializeBackgroundMusicConfig(IEnumerable<IBackgroundMusicConfig> configs);
		void InitializeGameplayMusicThemeConfig(IEnumerable<IGameplayMusicThemeConfig> data);
		void InitializeVfxData(IEnumerable<IVfxData> datas);
		void InitializeCharacterData(IEnumerable<ICharacterData> datas);
		void InitializeEquipmentData(IEnumerable<IEquipmentData> datas);
		void InitializeGraphicData(IEnumerable<IEquipmentGraphicData> datas);
		void InitializeSpellData(IEnumerable<ISpellData> datas);
		/// <summary>
		/// Buff, condition and effect tables load through these OnLoaded methods, named unlike the
		/// Initialize and Init loaders around them.
		/// </summary>
		void OnBuffDataLoaded(IEnumerable<IBuffData> datas);
		void OnBuffConditionDataLoaded(IEnumerable<IBuffConditionData> datas);
		void OnBuffEffectDataLoaded(IEnumerable<IBuffEffectData> datas);
		void InitializeSpellBuffAddData(IEnumerable<IBuffAddData> datas);

		void InitializeDungeonThemeConfig(IEnumerable<IDungeonThemeConfig> datas);
		void InitializeEnvironmentLightConfig(IEnumerable<IEnvironmentLightConfig> datas);
		void InitPerkData(IEnumerable<IPerkData> datas);
		void InitRarityData(IEnumerable<IRarityData> datas);
		/// <summary>
		/// Single IRarityUpData records for RarityUpData's per-key lists.
		/// </summary>
		void InitRarityUpData(IEnumerable<IRarityUpData> datas);
		void InitializeAdventureConfig(IEnumerable<IAdventureConfig> datas);
		void InitializeDungeonRewardConfig(IEnumerable<IDungeonRewardConfig> datas);
		void InitializeMedalRankConfig(IEnumerable<IMedalRankConfig> datas);
		void InitializeGameItemConfig(IEnumerable<IGameItem> datas);
		/// <summary>
		/// Single records for AdditionalMode1Configs' per-key lists;
		/// IContentManager.GetAdventureMode1AdditionalConfig picks one with an adventure ID and a
		/// floor index.
		/// </summary>
		void InitializeAdventureMode1AdditionalConfig(IEnumerable<IAdventureMode1AdditionalConfig> datas);
		void InitLevelUpIngameData(IEnumerable<ILevelUpIngameData> datas);
		/// <summary>
		/// Takes CoinDropableCollectionData rather than ICoinDropableData for the two-level coin
		/// table; the equip drop, item drop, equip level-up, level-up, equip rarity, achievement
		/// and equip set loaders also take collection types.
		/// </summary>
		void InitCoinDropableData(IEnumerable<CoinDropableCollectionData> datas);
		void InitHearDropableData(IEnumerable<IHeartDropableData> datas);
		void InitForestDealerData(IEnumerable<IForestDealderData> datas);
		void InitializeDungeonUnlockCondition(IEnumerable<IDungeonUnlockCondition> conditions);
		void InitEquiqDropableData(IEnumerable<EquipDropableCollectionData> conditions);
		void InitItemDropableData(IEnumerable<ItemDropableCollectionData> conditions);
		void InitializeFeatureLockConfig(IEnumerable<IFeatureUnlockConfig> configs);
		void InitializeAccountExp(IEnumerable<IAccountExpConfig> configs);
		void InitializeDungeonReviveConfig(IEnumerable<IDungeonReviveConfig> configs);
		void InitEquipLevelUpData(IEnumerable<EquipLevelUpCollectionData> datas);
		void InitLevelUpData(IEnumerable<LevelUpCollectionData> datas);
		void InitEquipRarityUpData(IEnumerable<EquipRarityCollectionData> conditions);
		/// <summary>
		/// These sequences carry no separate key, so the loaders produce the enum keys of
		/// AttackTypeDatas and CharacterClassDatas themselves.
		/// </summary>
		void InitAttackTypeData(IEnumerable<AttackTypeData> datas);
		void InitCharacterClassData(IEnumerable<CharacterClassData> datas);
		void InitItemPackDatas(IEnumerable<IItemPackData> datas);
		void InitAchivementData(IEnumerable<AchivementCollectionData> datas);
		void InitEquipSetData(IEnumerable<EquipmentSetDataCollection> datas);
		void InitializeBuffRerollPaymentConfig(IEnumerable<IBuffRerollPaymentConfig> datas);
		void InitSurvivalConfig(IEnumerable<ISurvivalConfig> datas);
		void InitNftPassiveSpellDatas(IEnumerable<INFTPassiveSpellData> datas);
	
		/// <summary>
		/// Clear is the only method that is neither a table accessor nor a loader.
		/// </summary>
		void Clear();
	}
}
