/*
 * Compile-time constant paths to scriptable config assets under a Scriptable root, mirroring
 * CsvFileContentPath for most tables with the same GameConfig and LevelConfig split. It also lists
 * assets that have no path in the CSV class. These include rarity data, in-game level-up data,
 * heart and forest dealer loot, dungeon unlock conditions, character class and attack type data,
 * equipment groups, item packs, buff reroll payment, survival and NFT passive spells. Member names
 * and folder names do not always match the CSV class, so each pair has to be edited separately.
 * Being const, the values are inlined into callers at compile time.
 */
namespace CombatSystem.Content
{
    public static class ScriptableFileContentPath
    {
        public const string SpellDataPath = "Scriptable/GameConfig/SpellData";

        public const string BuffDataPath = "Scriptable/GameConfig/BuffData";
        public const string BuffEffectDataPath = "Scriptable/GameConfig/BuffEffectData";
        public const string BuffConditionDataPath = "Scriptable/GameConfig/BuffConditionData";

        public const string EquipmentDataPath = "Scriptable/GameConfig/EquipmentData";
        public const string EquipmentGraphicDataPath = "Scriptable/GameConfig/EquipmentGraphicData";
        public const string CharacterDataPath = "Scriptable/GameConfig/CharacterData";

        public const string VfxDataPath = "Scriptable/GameConfig/VfxData";
        public const string SfxDataPath = "Scriptable/GameConfig/SfxData";
        public const string BgmConfigPath = "Scriptable/GameConfig/BGMusicConfig";
        public const string GameplayMusicThemeConfigPath = "Scriptable/GameConfig/GameplayMusicThemeConfig";
        public const string SfxPlayDataPath = "Scriptable/GameConfig/SfxPlayData";

        public const string ProjectileDataPath = "Scriptable/GameConfig/ProjectileData";

        public const string HudConfigPath = "Scriptable/GameConfig/HudConfigs";

        /// <summary>
        /// The folder is StatDefinitions here versus BaseStatDefinition on the CSV side.
        /// </summary>
        public const string StatDefinitionPath = "Scriptable/GameConfig/StatDefinitions";
        public const string CharacterBaseStatPath = "Scriptable/GameConfig/CharacterBaseStats";
        public const string StatAddedConfigPath = "Scriptable/GameConfig/StatAddedConfigs";
        /// <summary>
        /// Points to BuffAddConfigs, unlike the CSV table BuffAddData, although both members are
        /// named BuffAddDataPath.
        /// </summary>
        public const string BuffAddDataPath = "Scriptable/GameConfig/BuffAddConfigs";

        public const string GameItemConfigPath = "Scriptable/GameConfig/GameItemConfigs";

        /// <summary>
        /// Singular DungeonConfig; the CSV path is DungeonConfigs.
        /// </summary>
        public const string DungeonConfigPath = "Scriptable/LevelConfig/DungeonConfig";
        public const string DungeonThemeConfigPath = "Scriptable/LevelConfig/DungeonThemeConfigs";
        public const string LevelMapConfigPath = "Scriptable/LevelConfig/LevelMapConfig";
        /// <summary>
        /// Carries the Path suffix that the CSV member LevelObjectGroup lacks.
        /// </summary>
        public const string LevelObjectGroupPath = "Scriptable/LevelConfig/ObjectGroupConfig";
        public const string DungeonFloorConfigPath = "Scriptable/LevelConfig/LevelDungeonConfig";
        public const string LevelSpawnAreaConfigPath = "Scriptable/LevelConfig/SpawningAreaConfig";

        public const string MonsterDataPath = "Scriptable/LevelConfig/MonsterData";
        public const string MonsterStatModifierPath = "Scriptable/LevelConfig/MonsterStatModifier";
        public const string MonsterStrengthPath = "Scriptable/LevelConfig/MonsterStrengthConfig";
        public const string PropShadowPath = "Scriptable/LevelConfig/PropShadowColorConfigs";
        public const string CameraSettingPath = "Scriptable/LevelConfig/CameraConfigs";
        public const string DungeonBuffConfigPath = "Scriptable/LevelConfig/DungeonBuffConfig";
        /// <summary>
        /// Named TierBuffPriorityPath, while the CSV member is TierBuffPriorityConfigPath.
        /// </summary>
        public const string TierBuffPriorityPath = "Scriptable/LevelConfig/TierBuffPriorityConfigs";
        public const string FloorExperienceConfigPath = "Scriptable/LevelConfig/ExperiencePerFloorConfig";
        public const string EnvironmentLightConfigPath = "Scriptable/LevelConfig/DungeonEnvironmentLightConfigs";

        public const string LevelUpDataPath = "Scriptable/GameConfig/LevelUpData";
        public const string PerkDataPath = "Scriptable/GameConfig/PerkData";
        /// <summary>
        /// RarityDataPath exists only in this class, not in the CSV one.
        /// </summary>
        public const string RarityDataPath = "Scriptable/GameConfig/RarityData";
        public const string RarityUpDataPath = "Scriptable/GameConfig/RarityUpData";

        public const string AdventureConfigPath = "Scriptable/LevelConfig/AdventureConfigs";        
        public const string DungeonRewardConfigPath = "Scriptable/LevelConfig/DungeonRewardConfigs";
        public const string MedalRankConfigPath = "Scriptable/LevelConfig/MedalRankConfigs";

        public const string AdventureMode1AdditionalConfigPath = "Scriptable/LevelConfig/AdventureAdditionalConfigs/Mode1";

        /// <summary>
        /// This in-game level-up path also exists only in this class.
        /// </summary>
        public const string LevelUpIngameDataPath = "Scriptable/GameConfig/LevelUpIngameData";

        /// <summary>
        /// The loot tables share the LootSystemData subfolder; the heart and forest dealer entries
        /// have no CSV path at all.
        /// </summary>
        public const string CoinDropDataPath = "Scriptable/GameConfig/LootSystemData/CoinDropable";
        public const string HeartDropDataPath = "Scriptable/GameConfig/LootSystemData/HeartDropable";
        public const string ForestDealerDataPath = "Scriptable/GameConfig/LootSystemData/ForestDealer";
        public const string EquipLevelUpDataPath = "Scriptable/GameConfig/EquipLevelUpData";
        public const string EquipRarityUpDataPath = "Scriptable/GameConfig/EquipRarityUpData";

        /// <summary>
        /// This member has no Path suffix.
        /// </summary>
        public const string DungeonUnlockCondition = "Scriptable/LevelConfig/DungeonUnlockConditions";
        
        /// <summary>
        /// These members are named EquipDropDataPath and ItemDropDataPath, against
        /// EquipDropableDataPath and ItemDropableDataPath on the CSV side.
        /// </summary>
        public const string EquipDropDataPath = "Scriptable/GameConfig/LootSystemData/EquipDropable";
        public const string ItemDropDataPath = "Scriptable/GameConfig/LootSystemData/ItemDropable";

        public const string FeatureLockConfigPath = "Scriptable/LevelConfig/FeatureUnlockConfig";
        /// <summary>
        /// The asset name ends in ConfigPath, as in the CSV value.
        /// </summary>
        public const string AccountConfigPath = "Scriptable/GameConfig/AccountExpConfigPath";
        public const string DungeonReviveConfig = "Scriptable/LevelConfig/DungeonReviveConfig";

        /// <summary>
        /// The class, attack type, equipment group and item pack assets exist only in this class.
        /// </summary>
        public const string CharacterClassPath = "Scriptable/GameConfig/CharacterClassData";
        public const string AttackTypePath = "Scriptable/GameConfig/AttackTypeData";
        
        public const string EquipDataGroupPath = "Scriptable/GameConfig/EquipDataGroup";

        public const string ItemPackDataPath = "Scriptable/GameConfig/ItemPackData";

        public const string AchivementDataPath = "Scriptable/GameConfig/AchivementData";
        public const string EquipSetDataPath = "Scriptable/GameConfig/EquipmentSetData";
        
        /// <summary>
        /// The challenge assets sit in a Challenge subfolder, unlike the flat CSV layout.
        /// </summary>
        public const string ChallengeAdventureConfigPath = "Scriptable/LevelConfig/Challenge/ChallengeAdventureConfig";
        public const string ChallengeConditionPath = "Scriptable/LevelConfig/Challenge/ChallengeCondition";
        public const string ChallengeConfigPath = "Scriptable/LevelConfig/Challenge/ChallengeConfig";
        public const string ChallengeDebuffPath = "Scriptable/LevelConfig/Challenge/ChallengeDebuff";
        public const string ChallengeRewardPath = "Scriptable/LevelConfig/Challenge/ChallengeReward";

        /// <summary>
        /// The reroll payment, survival and NFT passive spell configs have no CSV path.
        /// SurvivalConfig and NFTPassiveSpellData also lack the Path suffix.
        /// </summary>
        public const string BuffRerollPaymentConfigPath = "Scriptable/LevelConfig/BuffRerollPaymentConfig";

        public const string SurvivalConfig = "Scriptable/LevelConfig/SurvivalConfig";

        public const string NFTPassiveSpellData = "Scriptable/GameConfig/NFTSpellPassive";
    }
}
