/*
 * Buff effect tagged with the Aura type. It adds no behavior beyond the base class, so its trigger
 * only defers to the base and does nothing more.
 */
using CombatSystem.Core;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class AuraBuffEffect : ABuffEffect
    {
        public override BuffEffectType GetType()
        {
            return BuffEffectType.Aura;
        }

        public override void OnTrigger()
        {
            base.OnTrigger();
        }

        public AuraBuffEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData) 
            : base(buff, fromUnit, targetUnit, buffEffectData)
        {
        }
    }
}
