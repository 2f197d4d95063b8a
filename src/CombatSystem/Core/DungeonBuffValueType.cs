/*
 * How a dungeon buff value applies: flat (1) or percent (2), with 0 for Undefined.
 */
namespace CombatSystem.Core
{
    public enum DungeonBuffValueType
    {
        Undefined = 0,
        Flat = 1,
        Percent = 2,
    }
}
