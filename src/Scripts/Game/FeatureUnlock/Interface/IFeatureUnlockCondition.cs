/*
 * Describes when a feature unlocks: an unlock type, dungeon, floor, difficulty and account level
 * fields, and a description.
 */
using CombatSystem.Core;

namespace LevelEditor.Core
{
    public interface IFeatureUnlockConfig
    {
        public int FeatureLockID { get; }
        public string Description { get; }
        public FeatureUnlockConditionType UnlockType { get; }
        public int DungeonID { get; }
        public int DungeonFloor { get; }
        public DifficultType DungeonDifficult { get; }
        public int AccountLevel { get; }
    }
}
