/*
 * Buff effect that reports its type as CastSkill and adds nothing to the base ABuffEffect
 * behaviour: triggering it only runs the base trigger.
 */
using CombatSystem.Core;

namespace CombatSystem.Scripts
{
    public class CastSkillBuffEffect : ABuffEffect
    {
        public override BuffEffectType GetType()
        {
            return BuffEffectType.CastSkill;
        }

        public override void OnTrigger()
        {
            base.OnTrigger();
        }

        public CastSkillBuffEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
        }
    }
}
