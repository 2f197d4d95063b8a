/*
 * Repeat cadence for an adventure, implicitly numbered 0 (None) to 2 (Weekly).
 */
namespace CombatSystem.Core
{
    public enum AdventureTimeLoopType
    {
        None,
        Daily,
        Weekly
    }
}
