/*
 * A request to apply a buff, received by IAttackableUnit.TakeBuff: ID, source and target, spell,
 * optional duration override and event flag.
 */
namespace CombatSystem.Core
{
    public interface IBuffInfo
    {
        int BuffID { get; }
        IAttackableUnit From { get; }
        IAttackableUnit Target { get; }
        ISpell SpellSource { get; }
        float? OverrideDuration { get; }
        bool IsEventBuff { get; }
    }
}
