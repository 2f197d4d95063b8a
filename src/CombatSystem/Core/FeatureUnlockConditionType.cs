/*
 * Unlock requirement kind: none (0), a dungeon level (1) or an account level (2).
 */
namespace CombatSystem.Core
{
    public enum FeatureUnlockConditionType
    {
        None = 0,
        DungeonLevel = 1,
        AccountLevel = 2,
    }
}
