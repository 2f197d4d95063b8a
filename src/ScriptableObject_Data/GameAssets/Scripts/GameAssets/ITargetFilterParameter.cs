/*
 * Bundles a source unit with a TargetFilter flag combination for filtering targets.
 */
namespace CombatSystem.Core
{
    public interface ITargetFilterParameter
    {
        IAttackableUnit SourceUnit { get; }
        TargetFilter Filter { get; }
    }
}
