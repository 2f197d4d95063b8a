/*
 * Stacking rule, numbered 0 (UnStackable) to 3 (Stackable), which IBuffData sets separately per
 * source.
 */
namespace CombatSystem.Core
{
    public enum BuffStackType
    {
        UnStackable, Overwrite, Independent, Stackable
    }
}
