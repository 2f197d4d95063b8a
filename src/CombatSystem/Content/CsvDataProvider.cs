/*
 * Reads game and level configuration tables from CSV text assets under Unity Resources, parses
 * each into typed rows, and passes each collection to a matching method on the shared content
 * storage. Initialize loads the tables one at a time, awaiting each before starting the next, so
 * storage receives them strictly in the order written. All loading and parsing goes through
 * LoadCsvAsync, which throws when a resource path yields no text asset. A missing file therefore
 * aborts initialization at that point, and neither the later tables nor the base initialization
 * run.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CombatSystem.Content.CSV;
using CombatSystem.Core;
using CombatSystem.Data;
using Cysharp.Threading.Tasks;
using LevelEditor.Content.CSV;
using UnityEngine;

namespace CombatSystem.Content
{
    /// <summary>
    /// Data provider whose only job is to fill the storage it was built with from bundled CSV
    /// files; the storage is kept by the base class and reached here through Storage.
    /// </summary>
    public class CsvDataProvider : BaseDataProvider
    {
        /// <summary>
        /// Holds no state of its own; the storage is only forwarded to the base constructor.
        /// </summary>
        public CsvDataProvider(IContentDataStorage storage) : base(storage)
        {
        }

        /// <summary>
        /// Each statement loads one file, parses it, and hands the result straight to storage
        /// before the next file is touched, so an exception from any load leaves storage holding
        /// only the tables loaded before it.
        /// </summary>
        public override async Task Initialize()
        {
            // System Config
            Storage.OnBuffDataLoaded(await LoadCsvAsync(new CSVReader<BuffData>(), "CSV/GameConfig/BuffData"));
            // Buff condition and effect tables are delivered through OnXLoaded methods rather than
            // InitializeX ones, but are loaded the same way.
            Storage.OnBuffConditionDataLoaded(
                await LoadCsvAsync(new CSVReader<BuffConditionData>(), "CSV/GameConfig/BuffConditionData"));
            Storage.OnBuffEffectDataLoaded(
                await LoadCsvAsync(new CSVReader<BuffEffectData>(), "CSV/GameConfig/BuffEffectData"));
            Storage.InitializeSpellData(await LoadCsvAsync(new CSVReader<SpellData>(), "CSV/GameConfig/SpellData"));
            Storage.InitializeEquipmentData(
                await LoadCsvAsync(new CSVReader<EquipmentData>(), "CSV/GameConfig/EquipmentData"));
            Storage.InitializeGraphicData(
                await LoadCsvAsync(new CSVReader<EquipmentGraphicData>(), "CSV/GameConfig/EquipmentGraphicData"));
            Storage.InitializeCharacterData(
                await LoadCsvAsync(new CSVReader<CharacterData>(), "CSV/GameConfig/CharacterData"));
            Storage.InitializeVfxData(await LoadCsvAsync(new CSVReader<VfxData>(), "CSV/GameConfig/VfxData"));
            Storage.InitializeSfxData(await LoadCsvAsync(new CSVReader<SfxData>(), "CSV/GameConfig/SfxData"));
            Storage.InitializeBackgroundMusicConfig(await LoadCsvAsync(new CSVReader<BackgroundMusicConfig>(),
                "CSV/GameConfig/BGMusicConfig"));
            Storage.InitializeGameplayMusicThemeConfig(await LoadCsvAsync(new CSVReader<GameplayMusicThemeConfig>(),
                "CSV/GameConfig/GameplayMusicThemeConfig"));
            Storage.InitializeSfxPlayData(await LoadCsvAsync(new CSVReader<SfxPlayData>(), "CSV/GameConfig/SfxPlayData"));
            Storage.InitializeProjectileData(
                await LoadCsvAsync(new CSVReader<ProjectileData>(), "CSV/GameConfig/ProjectileData"));
            Storage.InitializeHudConfig(await LoadCsvAsync(new CSVReader<HudConfig>(), "CSV/GameConfig/HudConfigs"));
            Storage.InitializeStatDefinition(
                await LoadCsvAsync(new CSVReader<BaseStatDefinition>(), "CSV/GameConfig/BaseStatDefinition"));
            Storage.InitializeCharacterBaseStat(
                await LoadCsvAsync(new CSVReader<CharacterStatsData>(), "CSV/GameConfig/CharacterBaseStat"));
            Storage.InitializeStatAddedConfig(
                await LoadCsvAsync(new CSVReader<StatAddedConfig>(), "CSV/GameConfig/StatAddedConfigs"));

            // LevelEditor  Config
            Storage.InitializeMonsterData(await LoadCsvAsync(new CSVReader<MonsterData>(), "CSV/LevelConfig/MonsterData"));
            Storage.InitializeMonsterStatModifier(await LoadCsvAsync(new CSVReader<MonsterStatModifier>(),
                "CSV/LevelConfig/MonsterStatModifier"));
            Storage.InitializeMonsterStrengthConfig(await LoadCsvAsync(new CSVReader<MonsterStrengthData>(),
                "CSV/LevelConfig/MonsterStrengthConfig"));
            Storage.InitializeCameraSettings(
                await LoadCsvAsync(new CSVReader<CameraSettings>(), "CSV/LevelConfig/CameraConfigs"));
            Storage.InitializeDungeonBuffConfig(await LoadCsvAsync(new CSVReader<DungeonBuffConfig>(),
                "CSV/LevelConfig/DungeonBuffConfig"));
            Storage.InitializeTierBuffConfig(await LoadCsvAsync(new CSVReader<TierBuffPriorityConfig>(),
                "CSV/LevelConfig/TierBuffPriorityConfigs"));
            // Loaded from the GameConfig folder even though it sits among the LevelConfig tables.
            Storage.InitializeSpellBuffAddData(await LoadCsvAsync(new CSVReader<BuffAddData>(), "CSV/GameConfig/BuffAddData"));

            Storage.InitializeDungeonConfig(await LoadCsvAsync(new CSVReader<DungeonConfig>(), "CSV/LevelConfig/DungeonConfigs"));
            Storage.InitializeLevelMapConfig(await LoadCsvAsync(new CSVReader<LevelMapConfig>(), "CSV/LevelConfig/LevelMapConfig"));
            Storage.InitializeLevelObjectGroup(await LoadCsvAsync(new CSVReader<LevelObjectGroup>(), "CSV/LevelConfig/ObjectGroupConfig"));
            // The resource name LevelDungeonConfig differs from the row type DungeonFloorConfig;
            // the path must match the asset name, not the type.
            Storage.InitializeDungeonFloorConfig(await LoadCsvAsync(new CSVReader<DungeonFloorConfig>(),"CSV/LevelConfig/LevelDungeonConfig"));
            Storage.InitializeSpawningAreaConfig(await LoadCsvAsync(new CSVReader<LevelSpawningAreaConfig>(), "CSV/LevelConfig/SpawningAreaConfig"));
            Storage.InitializePropShadowConfig(await LoadCsvAsync(new CSVReader<PropShadowColorConfig>(), "CSV/LevelConfig/PropShadowColorConfigs"));
            Storage.InitializeExperiencePerFloorConfig(await LoadCsvAsync(new CSVReader<ExperiencePerFloorConfig>(), "CSV/LevelConfig/ExperiencePerFloorConfig"));
            Storage.InitializeDungeonThemeConfig(await LoadCsvAsync(new CSVReader<DungeonThemeConfig>(), "CSV/LevelConfig/DungeonThemeConfigs"));
            Storage.InitializeEnvironmentLightConfig(await LoadCsvAsync(new CSVReader<EnvironmentLightConfig>(), "CSV/LevelConfig/DungeonEnvironmentLightConfigs"));
            
            Storage.InitializeAdventureConfig(await LoadCsvAsync(new CSVReader<AdventureConfig>(), "CSV/LevelConfig/AdventureConfigs"));
            Storage.InitializeDungeonRewardConfig(await LoadCsvAsync(new CSVReader<DungeonRewardConfig>(), "CSV/LevelConfig/DungeonRewardConfigs"));
            Storage.InitializeMedalRankConfig(
                await LoadCsvAsync(new CSVReader<MedalRankConfig>(), "CSV/LevelConfig/MedalRankConfigs"));
            Storage.InitializeGameItemConfig(await LoadCsvAsync(new CSVReader<GameItem>(), "CSV/GameConfig/GameItemConfigs"));
            
            Storage.InitPerkData(await LoadCsvAsync(new CSVReader<CsvPerkData>(), "CSV/GameConfig/PerkData"));
            Storage.InitRarityUpData(await LoadCsvAsync(new CSVReader<CsvRarityUpData>(), "CSV/GameConfig/RarityUpData"));
            
            // Resource paths may include subfolders; this one points into
            // AdventureAdditionalConfigs under LevelConfig.
            Storage.InitializeAdventureMode1AdditionalConfig(await LoadCsvAsync(new CSVReader<AdventureMode1AdditionalConfig>(), "CSV/LevelConfig/AdventureAdditionalConfigs/Mode1"));
            Storage.InitializeFeatureLockConfig(await LoadCsvAsync(new CSVReader<FeatureUnlockConfig>(), "CSV/LevelConfig/FeatureUnlockConfig"));
            // The asset name ends in ConfigPath and is used exactly as written.
            Storage.InitializeAccountExp(await LoadCsvAsync(new CSVReader<AccountExpConfig>(), "CSV/GameConfig/AccountExpConfigPath"));
            Storage.InitializeDungeonReviveConfig(await LoadCsvAsync(new CSVReader<DungeonReviveConfig>(), "CSV/LevelConfig/DungeonReviveConfig"));
            
            // Runs last so the base initialization sees every table already in storage; it is
            // skipped entirely if any earlier load throws.
            await base.Initialize();
        }

        /// <summary>
        /// Shared loader for every table; T must be a class with a parameterless constructor so the
        /// reader can create one row object per line. The split character defaults to a comma, and
        /// no call in Initialize overrides it.
        /// </summary>
        private async Task<IEnumerable<T>> LoadCsvAsync<T>(CSVReader<T> reader,
            string filePath,
            char splitCharacter = ',') where T : class, new()
        {
            // Awaiting the ResourceRequest through the UniTask extensions yields the loaded
            // UnityEngine.Object; the path is relative to a Resources folder and carries no file
            // extension, e.g. CSV/GameConfig/SpellData.
            var text = await Resources.LoadAsync<TextAsset>(filePath);
            // Unity's overloaded equality treats an unloaded asset as null, so a wrong path ends
            // up here instead of failing later inside the parser.
            if (text == null)
            {
                throw new System.IO.FileNotFoundException($"{filePath} is missing");
            }

            // The cast is needed because the awaited result is typed as UnityEngine.Object; the
            // whole file text is passed to the reader in one string along with the split
            // character.
            var list = reader.ReadCSV<T>(((TextAsset)text).text, splitCharacter);
            return list;
        }
    }
}
