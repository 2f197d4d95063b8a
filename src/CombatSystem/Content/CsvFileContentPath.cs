/*
 * Compile-time constant paths to CSV config tables, split between a GameConfig folder for spells,
 * buffs, equipment, audio, stats and items and a LevelConfig folder for dungeons, monsters,
 * adventures and challenges. Most members have a same-named counterpart in
 * ScriptableFileContentPath whose value swaps the CSV root for Scriptable. Several folder names
 * differ between the two, though, so a path cannot be converted by swapping the prefix alone.
 * Because the members are const, their strings are copied into each compiled caller, so changing a
 * value means rebuilding dependent assemblies.
 */
namespace CombatSystem.Content
{
    public static class CsvFileContentPath
    {
        /// <summary>
        /// From here through HudConfigPath, the scriptable counterparts use the same table names
        /// under the other root.
        /// </summary>
        public const string SpellDataPath = "CSV/GameConfig/SpellData";
        public const string BuffDataPath = "CSV/GameConfig/BuffData";
        public const string BuffEffectDataPath = "CSV/GameConfig/BuffEffectData";
        public const string BuffConditionDataPath = "CSV/GameConfig/BuffConditionData";
        public const string EquipmentDataPath = "CSV/GameConfig/EquipmentData";
        public const string EquipmentGraphicDataPath = "CSV/GameConfig/EquipmentGraphicData";
        public const string CharacterDataPath = "CSV/GameConfig/CharacterData";
        public const string VfxDataPath = "CSV/GameConfig/VfxData";
        public const string SfxDataPath = "CSV/GameConfig/SfxData";
        public const string BgmConfigPath = "CSV/GameConfig/BGMusicConfig";
        public const string GameplayMusicThemeConfigPath = "CSV/GameConfig/GameplayMusicThemeConfig";
        public const string SfxPlayDataPath = "CSV/GameConfig/SfxPlayData";
        public const string ProjectileDataPath = "CSV/GameConfig/ProjectileData";
        public const string HudConfigPath = "CSV/GameConfig/HudConfigs";
        /// <summary>
        /// The scriptable set names this folder StatDefinitions, not BaseStatDefinition.
        /// </summary>
        public const string StatDefinitionPath = "CSV/GameConfig/BaseStatDefinition";
        /// <summary>
        /// Singular CharacterBaseStat here; the scriptable value is CharacterBaseStats.
        /// </summary>
        public const string CharacterBaseStatPath = "CSV/GameConfig/CharacterBaseStat";
        public const string StatAddedConfigPath = "CSV/GameConfig/StatAddedConfigs";
        /// <summary>
        /// The scriptable counterpart of this member points to BuffAddConfigs.
        /// </summary>
        public const string BuffAddDataPath = "CSV/GameConfig/BuffAddData";
        public const string GameItemConfigPath = "CSV/GameConfig/GameItemConfigs";

        /// <summary>
        /// Plural DungeonConfigs here; the scriptable value is singular DungeonConfig.
        /// </summary>
        public const string DungeonConfigPath = "CSV/LevelConfig/DungeonConfigs";
        public const string DungeonThemeConfigPath = "CSV/LevelConfig/DungeonThemeConfigs";
        public const string LevelMapConfigPath = "CSV/LevelConfig/LevelMapConfig";
        /// <summary>
        /// Named without the Path suffix; the ScriptableFileContentPath counterpart is
        /// LevelObjectGroupPath.
        /// </summary>
        public const string LevelObjectGroup = "CSV/LevelConfig/ObjectGroupConfig";
        public const string DungeonFloorConfigPath = "CSV/LevelConfig/LevelDungeonConfig";
        public const string LevelSpawnAreaConfigPath = "CSV/LevelConfig/SpawningAreaConfig";

        public const string MonsterDataPath = "CSV/LevelConfig/MonsterData";
        public const string MonsterStatModifierPath = "CSV/LevelConfig/MonsterStatModifier";
        public const string MonsterStrengthPath = "CSV/LevelConfig/MonsterStrengthConfig";
        public const string PropShadowPath = "CSV/LevelConfig/PropShadowColorConfigs";
        public const string CameraSettingPath = "CSV/LevelConfig/CameraConfigs";
        public const string FloorExperienceConfigPath = "CSV/LevelConfig/ExperiencePerFloorConfig";

        public const string DungeonBuffConfigPath = "CSV/LevelConfig/DungeonBuffConfig";
        /// <summary>
        /// The scriptable counterpart is named TierBuffPriorityPath.
        /// </summary>
        public const string TierBuffPriorityConfigPath = "CSV/LevelConfig/TierBuffPriorityConfigs";
        public const string EnvironmentLightConfigPath = "CSV/LevelConfig/DungeonEnvironmentLightConfigs";
        
        public const string AdventureConfigPath = "CSV/LevelConfig/AdventureConfigs";
        public const string DungeonRewardConfigPath = "CSV/LevelConfig/DungeonRewardConfigs";
        public const string MedalRankConfigPath = "CSV/LevelConfig/MedalRankConfigs";

        public const string LevelUpDataPath = "CSV/GameConfig/LevelUpData";
        public const string RarityUpDataPath = "CSV/GameConfig/RarityUpData";
        public const string PerkDataPath = "CSV/GameConfig/PerkData";

        public const string AdventureMode1AdditionalConfigPath = "CSV/LevelConfig/AdventureAdditionalConfigs/Mode1";

        public const string EquipLevelUpDataPath = "CSV/GameConfig/EquipLevelUpData";
        public const string EquipRarityUpDataPath = "CSV/GameConfig/EquipRarityUpData";
        public const string FeatureLockConfigPath = "CSV/LevelConfig/FeatureUnlockConfig";
        /// <summary>
        /// The stored table name itself ends in ConfigPath, the same as the scriptable value.
        /// </summary>
        public const string AccountConfigPath = "CSV/GameConfig/AccountExpConfigPath";

        /// <summary>
        /// Has no Path suffix, like the scriptable member of the same name.
        /// </summary>
        public const string DungeonReviveConfig = "CSV/LevelConfig/DungeonReviveConfig";

        /// <summary>
        /// The drop tables sit directly in GameConfig as ItemDropableData, EquipDropableData and
        /// CoinDropableData. The scriptable versions live under LootSystemData and use different
        /// member names.
        /// </summary>
        public const string ItemDropableDataPath = "CSV/GameConfig/ItemDropableData";
        
        public const string EquipDropableDataPath = "CSV/GameConfig/EquipDropableData";

        public const string CoinDropableDataPath = "CSV/GameConfig/CoinDropableData";

        public const string AchivementDataPath = "CSV/GameConfig/AchivementData";
        public const string EquipSetDataPath = "CSV/GameConfig/EquipmentSetData";
        
        /// <summary>
        /// The challenge tables sit flat in LevelConfig here, while the scriptable ones are in a
        /// Challenge subfolder.
        /// </summary>
        public const string ChallengeAdventureConfigPath = "CSV/LevelConfig/ChallengeAdventureConfig";
        public const string ChallengeConditionPath = "CSV/LevelConfig/ChallengeCondition";
        public const string ChallengeConfigPath = "CSV/LevelConfig/ChallengeConfig";
        public const string ChallengeDebuffPath = "CSV/LevelConfig/ChallengeDebuff";
        public const string ChallengeRewardPath = "CSV/LevelConfig/ChallengeReward";
    }
}
