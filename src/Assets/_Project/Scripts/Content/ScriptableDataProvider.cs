/*
 * Fills a content storage with game configuration read from ScriptableObject assets stored in
 * Unity Resources folders. Initialize walks a fixed list of Resources paths, and for each one
 * LoadScriptableFile loads every ScriptableObject under that path, views each asset as the
 * requested config type and hands the resulting sequence to the matching storage method. The
 * storage is the one given to the constructor and reached through the base class as Storage. All
 * loading is synchronous; the only awaited work is the base class's Initialize, which starts only
 * after every storage callback has been called.
 */
using LevelEditor.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using CombatSystem.Core;
using CombatSystem.GamePlay;

namespace CombatSystem.Content
{
    public class ScriptableDataProvider : BaseDataProvider
    {
        public ScriptableDataProvider(IContentDataStorage storage) : base(storage)
        {

        }

        /// <summary>
        /// Callbacks fire strictly in the order written, so when a storage method runs, every
        /// method listed above it has already received its data; reordering these lines changes
        /// what has been delivered at that moment. A path with no assets is not treated as an
        /// error: that storage method is simply handed an empty sequence.
        /// </summary>
        public override async Task Initialize()
        {
            // Each call pairs a Resources-relative folder with an element type and the storage
            // method that takes that data; the type argument only decides which loaded assets
            // survive the cast, it does not limit which assets are loaded.
            LoadScriptableFile<ISpellData>("Scriptable/GameConfig/SpellData", Storage.InitializeSpellData);
            LoadScriptableFile<IBuffData>("Scriptable/GameConfig/BuffData", Storage.OnBuffDataLoaded);
            LoadScriptableFile<IBuffConditionData>("Scriptable/GameConfig/BuffConditionData", Storage.OnBuffConditionDataLoaded);
            LoadScriptableFile<IBuffEffectData>("Scriptable/GameConfig/BuffEffectData", Storage.OnBuffEffectDataLoaded);
            LoadScriptableFile<IEquipmentData>("Scriptable/GameConfig/EquipmentData", Storage.InitializeEquipmentData);
            LoadScriptableFile<IEquipmentGraphicData>("Scriptable/GameConfig/EquipmentGraphicData", Storage.InitializeGraphicData);
            LoadScriptableFile<ICharacterData>("Scriptable/GameConfig/CharacterData", Storage.InitializeCharacterData);
            LoadScriptableFile<IVfxData>("Scriptable/GameConfig/VfxData", Storage.InitializeVfxData);
            LoadScriptableFile<ISfxData>("Scriptable/GameConfig/SfxData", Storage.InitializeSfxData);
            LoadScriptableFile<IGameplayMusicThemeConfig>("Scriptable/GameConfig/GameplayMusicThemeConfig", Storage.InitializeGameplayMusicThemeConfig);
            LoadScriptableFile<ISfxPlayData>("Scriptable/GameConfig/SfxPlayData", Storage.InitializeSfxPlayData);
            LoadScriptableFile<IBackgroundMusicConfig>("Scriptable/GameConfig/BGMusicConfig", Storage.InitializeBackgroundMusicConfig);
            LoadScriptableFile<IProjectileData>("Scriptable/GameConfig/ProjectileData", Storage.InitializeProjectileData);

            LoadScriptableFile<IHudConfig>("Scriptable/GameConfig/HudConfigs", Storage.InitializeHudConfig);
            LoadScriptableFile<IStatDefinition>("Scriptable/GameConfig/StatDefinitions", Storage.InitializeStatDefinition);
            LoadScriptableFile<ICharacterStatsData>("Scriptable/GameConfig/CharacterBaseStats", Storage.InitializeCharacterBaseStat);
            LoadScriptableFile<IStatAddedConfig>("Scriptable/GameConfig/StatAddedConfigs", Storage.InitializeStatAddedConfig);
            
            LoadScriptableFile<IMonsterData>("Scriptable/LevelConfig/MonsterData", Storage.InitializeMonsterData);
            LoadScriptableFile<IMonsterStatModifier>("Scriptable/LevelConfig/MonsterStatModifier", Storage.InitializeMonsterStatModifier);
            LoadScriptableFile<IMonsterStrength>("Scriptable/LevelConfig/MonsterStrengthConfig", Storage.InitializeMonsterStrengthConfig);

            LoadScriptableFile<ICameraSettings>("Scriptable/LevelConfig/CameraConfigs", Storage.InitializeCameraSettings);
            LoadScriptableFile<IDungeonBuffConfig>("Scriptable/LevelConfig/DungeonBuffConfig", Storage.InitializeDungeonBuffConfig);
            LoadScriptableFile<ITierBuffPriorityConfig>("Scriptable/LevelConfig/TierBuffPriorityConfigs", Storage.InitializeTierBuffConfig);
            LoadScriptableFile<IBuffAddData>("Scriptable/GameConfig/BuffAddConfigs", Storage.InitializeSpellBuffAddData);
            LoadScriptableFile<IDungeonConfig>("Scriptable/LevelConfig/DungeonConfig", Storage.InitializeDungeonConfig);
            LoadScriptableFile<ILevelMapConfig>("Scriptable/LevelConfig/LevelMapConfig", Storage.InitializeLevelMapConfig);
            LoadScriptableFile<ILevelObjectGroup>("Scriptable/LevelConfig/ObjectGroupConfig", Storage.InitializeLevelObjectGroup);
            LoadScriptableFile<IDungeonFloorConfig>("Scriptable/LevelConfig/LevelDungeonConfig", Storage.InitializeDungeonFloorConfig);
            LoadScriptableFile<ILevelSpawningAreaConfig>("Scriptable/LevelConfig/SpawningAreaConfig", Storage.InitializeSpawningAreaConfig);
            LoadScriptableFile<IPropShadowColorConfig>("Scriptable/LevelConfig/PropShadowColorConfigs", Storage.InitializePropShadowConfig);
            LoadScriptableFile<IExperiencePerFloorConfig>("Scriptable/LevelConfig/ExperiencePerFloorConfig", Storage.InitializeExperiencePerFloorConfig);
            LoadScriptableFile<IDungeonThemeConfig>("Scriptable/LevelConfig/DungeonThemeConfigs", Storage.InitializeDungeonThemeConfig);
            LoadScriptableFile<IEnvironmentLightConfig>("Scriptable/LevelConfig/DungeonEnvironmentLightConfigs", Storage.InitializeEnvironmentLightConfig);

            LoadScriptableFile<IPerkData>("Scriptable/GameConfig/PerkData", Storage.InitPerkData);

            LoadScriptableFile<IRarityData>("Scriptable/GameConfig/RarityData", Storage.InitRarityData);
            LoadScriptableFile<IRarityUpData>("Scriptable/GameConfig/RarityUpData", Storage.InitRarityUpData);

            LoadScriptableFile<IAdventureConfig>("Scriptable/LevelConfig/AdventureConfigs", Storage.InitializeAdventureConfig);
            LoadScriptableFile<IDungeonRewardConfig>("Scriptable/LevelConfig/DungeonRewardConfigs", Storage.InitializeDungeonRewardConfig);
            LoadScriptableFile<IMedalRankConfig>("Scriptable/LevelConfig/MedalRankConfigs", Storage.InitializeMedalRankConfig);

            LoadScriptableFile<IGameItem>("Scriptable/GameConfig/GameItemConfigs", Storage.InitializeGameItemConfig);

            LoadScriptableFile<IAdventureMode1AdditionalConfig>("Scriptable/LevelConfig/AdventureAdditionalConfigs/Mode1", Storage.InitializeAdventureMode1AdditionalConfig);
            LoadScriptableFile<ILevelUpIngameData>("Scriptable/GameConfig/LevelUpIngameData", Storage.InitLevelUpIngameData);

            // Here the type argument is a concrete class rather than an interface, so only assets
            // of that class or a class derived from it come through as non-null entries.
            LoadScriptableFile<CoinDropableCollectionData>("Scriptable/GameConfig/LootSystemData/CoinDropable", Storage.InitCoinDropableData);
            LoadScriptableFile<IHeartDropableData>("Scriptable/GameConfig/LootSystemData/HeartDropable", Storage.InitHearDropableData);
            LoadScriptableFile<IForestDealderData>("Scriptable/GameConfig/LootSystemData/ForestDealer", Storage.InitForestDealerData);
            LoadScriptableFile<IDungeonUnlockCondition>("Scriptable/LevelConfig/DungeonUnlockConditions", Storage.InitializeDungeonUnlockCondition);

            LoadScriptableFile<EquipDropableCollectionData>("Scriptable/GameConfig/LootSystemData/EquipDropable", Storage.InitEquiqDropableData);
            LoadScriptableFile<ItemDropableCollectionData>("Scriptable/GameConfig/LootSystemData/ItemDropable", Storage.InitItemDropableData);

            LoadScriptableFile<IFeatureUnlockConfig>("Scriptable/LevelConfig/FeatureUnlockConfig", Storage.InitializeFeatureLockConfig);

            LoadScriptableFile<IAccountExpConfig>("Scriptable/GameConfig/AccountExpConfigPath", Storage.InitializeAccountExp);
            LoadScriptableFile<IDungeonReviveConfig>("Scriptable/LevelConfig/DungeonReviveConfig", Storage.InitializeDungeonReviveConfig);

            LoadScriptableFile<EquipLevelUpCollectionData>("Scriptable/GameConfig/EquipLevelUpData", Storage.InitEquipLevelUpData);
            LoadScriptableFile<LevelUpCollectionData>("Scriptable/GameConfig/LevelUpData", Storage.InitLevelUpData);
            LoadScriptableFile<EquipRarityCollectionData>("Scriptable/GameConfig/EquipRarityUpData", Storage.InitEquipRarityUpData);

            LoadScriptableFile<CharacterClassData>("Scriptable/GameConfig/CharacterClassData", Storage.InitCharacterClassData);
            LoadScriptableFile<AttackTypeData>("Scriptable/GameConfig/AttackTypeData", Storage.InitAttackTypeData);

            LoadScriptableFile<IItemPackData>("Scriptable/GameConfig/ItemPackData", Storage.InitItemPackDatas);

            LoadScriptableFile<AchivementCollectionData>("Scriptable/GameConfig/AchivementData", Storage.InitAchivementData);

            LoadScriptableFile<EquipmentSetDataCollection>("Scriptable/GameConfig/EquipmentSetData", Storage.InitEquipSetData);

            LoadScriptableFile<IBuffRerollPaymentConfig>("Scriptable/LevelConfig/BuffRerollPaymentConfig", Storage.InitializeBuffRerollPaymentConfig);
            LoadScriptableFile<ISurvivalConfig>("Scriptable/LevelConfig/SurvivalConfig", Storage.InitSurvivalConfig);
            LoadScriptableFile<INFTPassiveSpellData>("Scriptable/GameConfig/NFTSpellPassive", Storage.InitNftPassiveSpellDatas);

            // Awaited last, so the base class's own initialization begins only after every load
            // above has been delivered to the storage.
            await base.Initialize();
        }

        /// <summary>
        /// Loads all ScriptableObjects under path and passes them to callback as a sequence of T.
        /// Each asset is converted with the as operator, so an asset that is not a T shows up as a
        /// null entry instead of being dropped or throwing, and receivers must tolerate nulls.
        /// Example: a folder holding three assets, one of another type, gives a sequence of three
        /// items with one null. A null callback is skipped, but the assets are still loaded.
        /// </summary>
        public void LoadScriptableFile<T>(string path, Action<IEnumerable<T>> callback)
            where T : class
        {
            // The path is relative to a Resources folder; when nothing matches, an empty array
            // comes back and the callback gets an empty sequence.
            var scriptableFiles = Resources.LoadAll<ScriptableObject>(path);
            // Select is lazy: the casts run only when the callback enumerates the sequence, and
            // they run again on every enumeration, so a storage method that keeps the sequence
            // instead of copying it re-evaluates the casts each time it reads it.
            callback?.Invoke(scriptableFiles.Select(data => data as T));
        }
    }
}
