/*
 * Buff condition that passes while the target unit's base stat with ID 0 has a total above zero. A
 * total of exactly 0 fails.
 */
using CombatSystem.Core;

namespace CombatSystem.Scripts
{
    public class BulletCondition : ABuffCondition
    {
        public BulletCondition(IAttackableUnit casterUnit, IAttackableUnit targetUnit, IAttackableUnit selfUnit, IAttackableUnit attackerUnit, IBuffConditionData buffConditionData)
            : base(casterUnit, targetUnit, selfUnit, attackerUnit, buffConditionData)
        {
        }

        public override BuffConditionType GetType()
        {
            return BuffConditionType.Bullet;
        }
        public override bool IsSatisfy()
        {
            // Reads TargetUnit, not SelfUnit, so the target passed to the creator decides the
            // result.
            return TargetUnit.Stats.GetBaseStatByID(0).Total > 0f;
        }
    }
}
