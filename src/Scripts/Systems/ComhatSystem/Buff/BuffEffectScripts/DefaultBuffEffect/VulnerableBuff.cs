/*
 * Effect that, once triggered, adds a true modifier to the target's IgnoreDamage status and
 * removes it when the effect ends; its type reports None.
 */
using CombatSystem.Content;
using CombatSystem.Core;

namespace CombatSystem.Scripts
{
    public class VulnerableBuff : ABuffEffect
    {
            public VulnerableBuff(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit,
                IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
            {
            }
            public override BuffEffectType GetType()
            {
                return BuffEffectType.None;
            }

            public override void OnTrigger()
            {
                // Added before the base trigger runs; OnEnd likewise removes it before the base
                // end.
                TargetUnit.Status.IgnoreDamage.AddModifier(true);

                base.OnTrigger();
            }

            public override void OnEnd()
            {
                TargetUnit.Status.IgnoreDamage.RemoveModifier(true);
                base.OnEnd();
            }
    }
}
