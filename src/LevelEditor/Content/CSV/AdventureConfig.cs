/*
 * Settable record for one adventure's configuration row. It holds the dungeon, texts, retry
 * allowances, the scene and UI layout to use, the reset schedule, a feature lock, and reroll
 * payment settings.
 */
using CombatSystem.Core;
using LevelEditor.Core;

namespace LevelEditor.Content.CSV
{
    public class AdventureConfig : IAdventureConfig
    {
        public int ID { get; set; }
        public int DungeonID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// FirstBuffs is a single integer, not a list.
        /// </summary>
        public int FirstBuffs { get; set; }
        public bool Active { get; set; }
        public int RetryCount { get; set; }
        public int FreeRetryCount { get; set; }
        public SceneNameType GamePlayScene { get; set; }
        public UINameType DetailLayoutType { get; set; }
        public string BannerImagePath { get; set; }
        public AdventureResetType ResetType { get; set; }
        public int FeatureLockID { get; set; }
        public long NextReset { get; set; }
        public long NextResetType { get; set; }

        /// <summary>
        /// Refers by ID to a payment config row used for buff rerolls.
        /// </summary>
        public int BuffRerollPaymentConfigID { get; set; }
    }
}
