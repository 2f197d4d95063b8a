/*
 * Buff effect that reports its type as CastBullet and adds nothing to the base ABuffEffect
 * behaviour: triggering it only runs the base trigger.
 */
using CombatSystem.Core;

namespace CombatSystem.Scripts
{
    public class CastBulletBuffEffect : ABuffEffect
    {
        public override BuffEffectType GetType()
        {
            return BuffEffectType.CastBullet;
        }

        public override void OnTrigger()
        {
            base.OnTrigger();
        }

        public CastBulletBuffEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
        }
    }
}
