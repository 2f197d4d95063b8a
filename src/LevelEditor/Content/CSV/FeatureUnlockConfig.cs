/*
 * Describes how a feature lock opens. It pairs an unlock type with dungeon, floor, difficulty and
 * account-level values.
 */
using CombatSystem.Core;
using LevelEditor.Core;

namespace LevelEditor.Content.CSV
{
    public class FeatureUnlockConfig : IFeatureUnlockConfig
    {
        public int FeatureLockID { get; set; }
        public string Description { get; set; }
        public FeatureUnlockConditionType UnlockType { get; set; }
        public int DungeonID { get; set; }
        public int DungeonFloor { get; set; }
        public DifficultType DungeonDifficult { get; set; }
        public int AccountLevel { get; set; }
    }
}
