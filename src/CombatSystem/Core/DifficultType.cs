/*
 * Difficulty tiers with explicit values 0 (Normal) to 2 (Epic).
 */
namespace CombatSystem.Core
{
    public enum DifficultType
    {
        Normal = 0,
        Hard = 1,
        Epic = 2,
    }
}
