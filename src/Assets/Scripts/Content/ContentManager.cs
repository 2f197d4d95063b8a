/*
 * Keeps one content registry alive across scene loads. On start it builds a single storage object
 * and fills it first from a scriptable-data provider and then from a CSV provider. After that it
 * answers typed lookups by id, most of them read straight from that shared storage. Single-item
 * lookups return null for a missing key rather than throwing, and three of them also log the miss.
 * Loading is asynchronous and the tables fill while Initialized is false, so callers should wait
 * for it to become true before relying on results.
 */
using System.Collections.Generic;
using System.Linq;
using LevelEditor.Core;
using System.Threading.Tasks;
using UnityEngine;
using BehaviorDesigner.Runtime;
using CombatSystem.Core;

namespace CombatSystem.Content
{
    /// <summary>
    /// Also implements IContentManager, so code holding that interface gets the same lookups
    /// without going through the static Instance.
    /// </summary>
    public class ContentManager : MonoBehaviour, IContentManager
    {
        /// <summary>
        /// Set by the first instance to wake. It stays that object across scene loads because Awake
        /// marks its GameObject DontDestroyOnLoad.
        /// </summary>
        public static ContentManager Instance { get; protected set; }
        /// <summary>
        /// Assigned in Start, not Awake, so lookups need this object's Start to have run first.
        /// </summary>
        public IContentDataStorage Storage { get; protected set; }
        public IContentDataProvider Provider { get; protected set; }
        /// <summary>
        /// False from the start of each InitializeAsync until both providers finish. It stays false
        /// if a provider throws, since the line setting it true is then never reached.
        /// </summary>
        public bool Initialized { get; private set; }

        protected virtual void Awake()
        {
            // The first manager to wake claims the static slot and returns early, skipping the
            // Destroy below.
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                return;
            }

            // Any later copy, for example one placed in a newly loaded scene, destroys its whole
            // GameObject, so only the first manager answers lookups.
            Destroy(gameObject);
        }

        /// <summary>
        /// Declared async void, so the engine does not await it: Start returns at the first await
        /// and loading finishes on later frames, which is why Initialized exists.
        /// </summary>
        protected virtual async void Start()
        {
            Storage = new ContentDataStorage();
            // The scriptable provider keeps the Storage it is given and is reused by
            // ReInitializeAsync, while the CSV provider is created fresh on each load.
            Provider = new ScriptableDataProvider(Storage);
            await InitializeAsync();
        }

        /// <summary>
        /// Loads in a fixed order, scriptable provider first and then a CSV provider writing into
        /// the same Storage. Each step is awaited, so the CSV pass starts only after the first one
        /// completes.
        /// </summary>
        public async Task InitializeAsync()
        {
            Initialized = false;
            await Provider.Initialize();
            // Constructed per call and never stored, so nothing else can reach this provider once
            // loading ends.
            await new CsvDataProvider(Storage).Initialize();
            Initialized = true;
        }

        /// <summary>
        /// Empties Storage before reloading so entries no longer in the sources do not linger.
        /// Between the Clear and the end of loading, lookups return null or partial results.
        /// </summary>
        public async Task ReInitializeAsync()
        {
            Initialized = false;
            Storage.Clear();
            await InitializeAsync();
        }

        /// <summary>
        /// Has methods only test key presence. They tell a missing id apart from the null that the
        /// matching Get method returns for it.
        /// </summary>
        public bool  HasEquipmentData(int id)
        {
            return Storage.EquipmentDataDatas.ContainsKey(id);
        }
        
        public IEquipmentData GetEquipmentData(int equipmentID)
        {
            // TryGetValue does one lookup and yields null through the fallback on a miss, the
            // pattern most getters in this class repeat.
            if (Storage.EquipmentDataDatas.TryGetValue(equipmentID, out var result))
                return result;
            return null;
        }

        /// <summary>
        /// Returns the storage's value collection as is, with no copy or filtering done here.
        /// </summary>
        public IEnumerable<IEquipmentData> GetAllEquipmentData()
        {
            return Storage.EquipmentDataDatas.Values;
        }
        
        public bool HasEquipmentGraphicGraphicData(int id)
        {
            return Storage.EquipmentGraphicDatas.ContainsKey(id);
        }

        public IEquipmentGraphicData GetEquipmentGraphicData(int equipmentGraphicID)
        {
            if (Storage.EquipmentGraphicDatas.TryGetValue(equipmentGraphicID, out var result))
                return result;
            
            return null;
        }

        public bool HasSpellData(int id)
        {
            return Storage.SpellDatas.ContainsKey(id);
        }
        
        public ISpellData GetSpellData(int spellID)
        {
            if (Storage.SpellDatas.TryGetValue(spellID, out var result))
                return result;
            
            return null;
        }
        
        /// <summary>
        /// Unlike most getters, the three buff lookups write a message to the Unity console when
        /// the id is missing, then still return null.
        /// </summary>
        public IBuffData GetBuffData(int buffId)
        {
            if (Storage.BuffDatas.TryGetValue(buffId, out var result))
                return result;
            
            Debug.Log($"Buff with id = {buffId} doesn't exist");
            return null;
        }

        public IBuffEffectData GetBuffEffectData(int buffEffectId)
        {
            if (Storage.BuffEffectDatas.TryGetValue(buffEffectId, out var result))
                return result;
            
            Debug.Log($"BuffEffect with id = {buffEffectId} doesn't exist");
            return null;
        }

        public IBuffConditionData GetBuffConditionData(int buffConditionId)
        {
            if (Storage.BuffConditionDatas.TryGetValue(buffConditionId, out var result))
                return result;
            
            Debug.Log($"BuffCondition with id = {buffConditionId} doesn't exist");
            return null;
        }

        public bool HasCharacterData(int id)
        {
            return Storage.CharacterDatas.ContainsKey(id);
        }

        public ICharacterData GetCharacterData(int id)
        {
            if (Storage.CharacterDatas.TryGetValue(id, out var result))
                return result;
            
            return null;
        }

        public bool HasVfxData(int id)
        {
            return Storage.VfxDatas.ContainsKey(id);
        }

        public IVfxData GetVfxData(int id)
        {
            if (Storage.VfxDatas.TryGetValue(id, out var result))
                return result;
            
            return null;
        }

        public bool HasProjectileData(int id)
        {
            return Storage.ProjectileDatas.ContainsKey(id);
        }

        public IProjectileData GetProjectileData(int id)
        {
            if (Storage.ProjectileDatas.TryGetValue(id, out var result))
                return result;
            
            return null;
        }

        public bool HasLevelMapConfig(int id)
        {
            return Storage.LevelMapConfigs.ContainsKey(id);
        }

        public ILevelMapConfig GetLevelMapConfig(int id)
        {
            if (Storage.LevelMapConfigs.TryGetValue(id, out var result))
                return result;
            
            return null;
        }

        public bool HasLevelObjectGroup(int id)
        {
            return Storage.LevelObjectGroupConfigs.ContainsKey(id);
        }

        public ILevelObjectGroup GetLevelObjectGroup(int id)
        {
            if (Storage.LevelObjectGroupConfigs.TryGetValue(id, out var result))
                return result;
            
            return null;
        }

        /// <summary>
        /// Each key maps to a list of floor configs told apart by DungeonID, so both the key and a
        /// matching DungeonID must exist. Example: if id 3 holds floors for dungeons 1 and 2, (3,
        /// 2) is true and (3, 5) is false.
        /// </summary>
        public bool HasDungeonFloorConfig(int id, int dungeonId)
        {
            return Storage.DungeonFloorConfigs.ContainsKey(id)
                   && Storage.DungeonFloorConfigs[id].Find(floor => floor.DungeonID == dungeonId) != null;
        }

        /// <summary>
        /// Returns the first floor in the list whose DungeonID matches, and Find gives null when
        /// none does, so null covers both a missing id and a missing dungeon.
        /// </summary>
        public IDungeonFloorConfig GetDungeonFloorConfig(int id, int dungeonId)
        {
            if (Storage.DungeonFloorConfigs.TryGetValue(id, out var config))
                return config.Find(floor => floor.DungeonID == dungeonId);
            
            return null;
        }

        /// <summary>
        /// Returns null, not an empty sequence, for an unknown id, so a caller must check before
        /// iterating.
        /// </summary>
        public IEnumerable<IDungeonFloorConfig> GetAllDungeonFloorConfigs(int id)
        {
            if (Storage.DungeonFloorConfigs.TryGetValue(id, out var floorConfigs))
                return floorConfigs;
            
            return null;
        }

        /// <summary>
        /// Uses the same two-level check as floors: the group id must be a key, and its list must
        /// hold an area whose SpawningAreaID equals areID.
        /// </summary>
        public bool HasSpawningArea(int groupID, int areID)
        {
            return Storage.SpawningAreaConfigs.ContainsKey(groupID) 
                   && Storage.SpawningAreaConfigs[groupID].Find(area => area.SpawningAreaID == areID) != null;
        }
        
        public bool HasSpawningAreaGroup(int groupID)
        {
            return Storage.SpawningAreaConfigs.ContainsKey(groupID);
        }

        /// <summary>
        /// Returns the group's list as the storage holds it, or null for an unknown group.
        /// </summary>
        public List<ILevelSpawningAreaConfig> GetAreaConfigs(int groupID)
        {
            if (Storage.SpawningAreaConfigs.TryGetValue(groupID, out var config))
                return config;
            
            return null;
        }

        /// <summary>
        /// The first area in the group with a matching SpawningAreaID wins; null means either the
        /// group or the area is absent.
        /// </summary>
        public ILevelSpawningAreaConfig GetAreaConfig(int groupID, int areaID)
        {
            if (Storage.SpawningAreaConfigs.TryGetValue(groupID, out var config))
                return config.Find(area => area.SpawningAreaID == areaID);

            return null;
        }
        
        public bool HasMonsterData(int id)
        {
            return Storage.MonsterDatas.ContainsKey(id);
        }

        public IMonsterData GetMonsterData(int id)
        {
            if (Storage.MonsterDatas.TryGetValue(id, out var result))
                return result;
            
            return null;
        }

        /// <summary>
        /// Strength configs are keyed by an unsigned level, unlike the int ids used elsewhere.
        /// </summary>
        public bool HasMonsterStrengthConfig(uint level)
        {
            return Storage.MonsterStrengthConfigs.ContainsKey(level);
        }

        public IMonsterStrength GetMonsterStrengthConfig(uint level)
        {
            if (Storage.MonsterStrengthConfigs.TryGetValue(level, out var result))
                return result;
            
            return null;
        }

        public bool HasDungeonConfig(int id)
        {
            return Storage.DungeonConfigs.ContainsKey(id);
        }

        public IEnumerable<IDungeonConfig> GetAllDungeonConfig()
        {
            return Storage.DungeonConfigs.Values;
        }

        public IDungeonConfig GetDungeonConfig(int id)
        {
            if (Storage.DungeonConfigs.TryGetValue(id, out var result))
                return result;
            
            return null;
        }

        public bool HasMonsterStatModifier(int modifierID)
        {
            return Storage.MonsterStatModifiers.ContainsKey(modifierID);
        }

        public IMonsterStatModifier GetMonsterStatModifier(int modifierID)
        {
            if (Storage.MonsterStatModifiers.TryGetValue(modifierID, out var result))
                return result;
            
            return null;
        }

        public bool HasPropShadowConfig(int themeID)
        {
            return Storage.PropShadowConfigs.ContainsKey(themeID);
        }

        public IPropShadowColorConfig GetPropShadowColor(int themeID)
        {
            if (Storage.PropShadowConfigs.TryGetValue(themeID, out var result))
                return result;
            return null;
        }

        public ISfxData GetSfxData(int id)
        {
            if (Storage.SfxDatas.TryGetValue(id, out var value))
                return value;
            
            return null;
        }

        public IBackgroundMusicConfig GetBackgroundMusicConfig(int id)
        {
            if (Storage.BackgroundMusics.TryGetValue(id, out var value))
                return value;
            
            return null;
        }

        public IGameplayMusicThemeConfig GetGameplayMusicThemeConfig(int id)
        {
            if (Storage.GameplayMusicThemes.TryGetValue(id, out var value))
                return value;
            
            return null;
        }

        public ISfxPlayData GetSfxPlayData(int id)
        {
            if (Storage.SfxPlayDatas.TryGetValue(id, out var value))
                return value;
            
            return null;
        }

        public ICameraSettings GetCameraSettings(int id)
        {
            if (Storage.CameraSettings.TryGetValue(id, out var value))
                return value;
            
            return null;
        }

        public IHudConfig GetHudConfig(int id)
        {
            if (Storage.HudConfigs.TryGetValue(id, out var value))
                return value;
            
            return null;
        }

        /// <summary>
        /// Scans every experience entry instead of using a key, keeping those whose DungeonID
        /// matches. The result is a new list in the storage's enumeration order, empty rather than
        /// null when nothing matches.
        /// </summary>
        public List<IExperiencePerFloorConfig> GetDungeonExperienceConfigs(int dungeonID)
        {
            var configs = new List<IExperiencePerFloorConfig>();
            foreach (var floorConfig in Storage.ExperiencePerFloorConfigs)
            {
                if (floorConfig.Value.DungeonID == dungeonID)
                {
                    configs.Add(floorConfig.Value);
                }
            }
            
            return configs;
        }

        public IDungeonBuffConfig GetDungeonBuffConfig(int buffID)
        {
            if (Storage.DungeonBuffConfigs.TryGetValue(buffID, out var result))
                return result;
            
            return null;
        }

        /// <summary>
        /// Loads from a Resources folder path, so a tree named Boss is read from
        /// BehaviorTrees/Boss. The as cast yields null when nothing is found there or the asset is
        /// of another type.
        /// </summary>
        public ExternalBehaviorTree GetExternalBehaviorTree(string name)
        {
            return Resources.Load("BehaviorTrees/" + name) as ExternalBehaviorTree;
        }

        public ITierBuffPriorityConfig GetTierPriority(int tier)
        {
            if (Storage.TierPriorityConfigs.TryGetValue(tier, out var config))
                return config;
            
            return null;
        }

        /// <summary>
        /// ToList builds a new list on each call, so changing the result does not alter Storage,
        /// and every call allocates.
        /// </summary>
        public List<ITierBuffPriorityConfig> GetAllTiersPriority()
        {
            return Storage.TierPriorityConfigs.Values.ToList();
        }

        public IStatDefinition GetStatDefinition(int id)
        {
            if (Storage.StatDefinitionDatas.TryGetValue(id, out var result))
                return result;

            return null;
        }

        /// <summary>
        /// Returns a fresh snapshot list, like the tier list above.
        /// </summary>
        public List<IStatDefinition> GetAllStatsDefinition()
        {
            return Storage.StatDefinitionDatas.Values.ToList();
        }

        public ICharacterStatsData GetCharacterStatData(int charId)
        {
            if (Storage.CharacterBaseStatsData.TryGetValue(charId, out var result))
                return result;

            return null;
        }

        public IStatAddedConfig GetStatAddedConfig(int id)
        {
            if (Storage.StatAddedConfigs.TryGetValue(id, out var result))
                return result;

            return null;
        }

        #region Overrides:
        /// <summary>
        /// This overload takes no id and copies every camera setting into a new array.
        /// </summary>
        public ICameraSettings[] GetCameraSettings()
        {
            return Storage.CameraSettings.Values.ToArray();
        }

        public IBuffAddData GetSpellBuffAddData(int id)
        {
            if (Storage.SpellBuffAddDatas.TryGetValue(id, out var result))
                return result;
            return null;
        }

        public IDungeonThemeConfig GetDungeonThemeConfig(int id)
        {
            if (Storage.DungeonThemeConfigs.TryGetValue(id, out var result))
                return result;

            return null;
        }

        public IEnvironmentLightConfig GetEnvironmentLightConfig(int id)
        {
            if (Storage.EnvironmentLightConfig.TryGetValue(id, out var result))
                return result;

            return null;
        }

        public IAdventureConfig GetAdventureConfig(int id)
        {
            if (Storage.AdventureConfigs.TryGetValue(id, out var result))
                return result;

            return null;
        }

        /// <summary>
        /// Reads through Provider.Storage rather than the Storage property and drops null entries.
        /// It returns a new list, which is empty if no configs exist.
        /// </summary>
        public IEnumerable<IAdventureConfig> GetAllAdventureConfigs()
        {
            var result = new List<IAdventureConfig>();
            foreach (var config in Provider.Storage.AdventureConfigs.Values)
            {
                if (config != null) result.Add(config);
            }

            return result;
        }

        /// <summary>
        /// Filters the whole reward table by DungeonID and skips nulls. Several rewards can match
        /// one dungeon, and an unknown dungeon yields an empty list, not null.
        /// </summary>
        public IEnumerable<IDungeonRewardConfig> GetDungeonRewards(int dungeonId)
        {
            var result = new List<IDungeonRewardConfig>();
            foreach (var config in Provider.Storage.DungeonRewardConfig.Values)
            {
                if (config != null && config.DungeonID == dungeonId) result.Add(config);
            }

            return result;
        }

        public IDungeonRewardConfig GetDungeonRewardConfig(int id)
        {
            if (Storage.DungeonRewardConfig.TryGetValue(id, out var result))
                return result;

            return null;
        }

        public IMedalRankConfig GetMedalRankConfig(int id)
        {
            if (Storage.MedalRankConfig.TryGetValue(id, out var result))
                return result;

            return null;
        }

        public IGameItem GetGameItem(int id)
        {
            if (Storage.GameItemConfig.TryGetValue(id, out var result))
                return result;

            return null;
        }

        public IEnumerable<IGameItem> GetAllGameItems()
        {
            return Storage.GameItemConfig.Values;
        }

        /// <summary>
        /// For each adventure id the storage keeps a list of per-floor configs, and the first whose
        /// FloorIndex equals floorIndex wins. Example: adventure 4 with entries for floors 0 and 2
        /// returns the floor-2 entry for floorIndex 2 and null for floorIndex 1.
        /// </summary>
        public IAdventureMode1AdditionalConfig GetAdventureMode1AdditionalConfig(int adventureID, int floorIndex)
        {
            if (Storage.AdditionalMode1Configs.TryGetValue(adventureID, out var result))
            {
                foreach (var config in result)
                {
                    if (config.FloorIndex == floorIndex) return config;
                }
            }

            return null;
        }

        /// <summary>
        /// This getter and the ones after it check ContainsKey and then index. That takes two
        /// lookups but gives the same null on a miss as TryGetValue.
        /// </summary>
        public ILevelUpIngameData GetLevelUpIngameData(int id)
        {
            if(Storage.LevelUpIngameDatas.ContainsKey(id))
                return Storage.LevelUpIngameDatas[id];
            return null;
        }

        public IDungeonUnlockCondition GetDungeonUnlockCondition(int id)
        {
            if (Storage.DungeonUnlockConditions.ContainsKey(id))
                return Storage.DungeonUnlockConditions[id];
            return null;
        }

        public IFeatureUnlockConfig GetFeatureLockConfig(int id)
        {
            if (Storage.FeatureLockConfigs.ContainsKey(id))
                return Storage.FeatureLockConfigs[id];
            return null;
        }

        /// <summary>
        /// Keyed by account level rather than by a content id.
        /// </summary>
        public IAccountExpConfig GetAccountExpConfig(int level)
        {
            if (Storage.AccountExpConfigs.ContainsKey(level))
                return Storage.AccountExpConfigs[level];
            return null;
        }

        public IDungeonReviveConfig GetDungeonReviveConfig(int id)
        {
            if (Storage.DungeonReviveConfigs.ContainsKey(id))
                return Storage.DungeonReviveConfigs[id];
            return null;
        }

        public IBuffRerollPaymentConfig GetBuffRerollPaymentConfig(int id)
        {
            if (Storage.BuffRerollPaymentConfigs.ContainsKey(id))
                return Storage.BuffRerollPaymentConfigs[id];
            return null;
        }

        public ISurvivalConfig GetSurvivalConfig(int id)
        {
            if (Storage.SurvivalConfigs.ContainsKey(id))
                return Storage.SurvivalConfigs[id];
            return null;
        }
        #endregion
    }
}
