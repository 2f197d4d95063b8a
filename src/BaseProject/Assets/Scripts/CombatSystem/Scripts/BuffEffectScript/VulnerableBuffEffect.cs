/*
 * Changes the target's ignore-damage status through a modifier count: one modifier is added when
 * the effect is added, and modifiers are removed when it ends.
 */
using CombatSystem.Core;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class VulnerableBuffEffect : ABuffEffect
    {
        public VulnerableBuffEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
        }

        public override BuffEffectType GetType()
        {
            return BuffEffectType.StatAdjust;
        }

        public override void OnAdd()
        {
            base.OnAdd();
            TargetUnit.Status.IgnoreDamage.AddModifier();
        }

        public override void OnEnd()
        {
            base.OnEnd();
            // Removes one modifier per current stack, so the number removed follows StackCount at
            // the moment the effect ends.
            for (int i = 0; i < StackCount; i++)
            {
                TargetUnit.Status.IgnoreDamage.RemoveModifier();
            }
        }
    }
}
