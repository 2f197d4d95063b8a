/*
 * Two read-only shapes for healing: one carries a heal request from a unit to a target with a
 * spell, projectile, amount and callback, the other records the source, target, spell and amount
 * of a heal.
 */
namespace CombatSystem.Core
{
    public interface IHealEventParameters
    {
        IAttackableUnit From { get; }

        IAttackableUnit Target { get; }

        ISpell SpellSource { get; }

        ISpellProjectile Projectile { get; }

        float Amount { get; }

        /// <summary>
        /// The callback takes one ISpellActionCallbackParameters, the same result shape spell
        /// actions report.
        /// </summary>
        System.Action<ISpellActionCallbackParameters> Callback { get; }

    }


    public interface IHealInfo
    {
        /// <summary>
        /// Who produce the heal
        /// </summary>
        IAttackableUnit FromUnit { get; }

        /// <summary>
        /// who get heal
        /// </summary>
        IAttackableUnit TargetUnit { get; }

        ISpell SpellSource { get; }

        float HealAmount { get; }
    }

}
