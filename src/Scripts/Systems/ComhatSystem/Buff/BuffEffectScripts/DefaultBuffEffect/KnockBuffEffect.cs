/*
 * Buff effect that reports its type as Knock and adds no behaviour of its own; triggering it only
 * runs the base ABuffEffect trigger.
 */
using CombatSystem.Core;

namespace CombatSystem.Scripts
{
    public class KnockBuffEffect : ABuffEffect
    {
        public override BuffEffectType GetType()
        {
            return BuffEffectType.Knock;
        }

        public override void OnTrigger()
        {
            base.OnTrigger();
        }
        
        public KnockBuffEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
        }
    }
}
