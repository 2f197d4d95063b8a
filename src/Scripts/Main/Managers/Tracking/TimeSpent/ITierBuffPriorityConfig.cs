/*
 * Pairs a tier number with a float priority value.
 */
namespace CombatSystem.Core
{
    public interface ITierBuffPriorityConfig
    {
        int Tier { get; set; }
        float Priority { get; set; }
    }
}
