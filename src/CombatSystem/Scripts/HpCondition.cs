/*
 * Buff condition that passes while the self unit's current health is above zero, so it fails once
 * health reaches 0.
 */
using CombatSystem.Core;

namespace CombatSystem.Scripts
{
    public class HpCondition : ABuffCondition
    {
        public HpCondition(IAttackableUnit casterUnit, IAttackableUnit targetUnit, IAttackableUnit selfUnit, IAttackableUnit attackerUnit, IBuffConditionData buffConditionData)
            : base(casterUnit, targetUnit, selfUnit, attackerUnit, buffConditionData)
        {
        }

        public override BuffConditionType GetType()
        {
            return BuffConditionType.Hp;
        }
        public override bool IsSatisfy()
        {
            // Checks SelfUnit rather than the target or the caster.
            return SelfUnit.Stats.CurrentHealthPoint > 0f;
        }
    }
}
