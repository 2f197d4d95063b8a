/*
 * Buff condition that always passes, ignoring every unit and data value it receives.
 * BuffConditionCreator builds it for the script name AlwaysSatisfyCondition.
 */
using CombatSystem.Core;

namespace CombatSystem.Scripts
{
    public class AlwaysSatisfyCondition : ABuffCondition
    {
        public AlwaysSatisfyCondition( IAttackableUnit casterUnit, IAttackableUnit targetUnit, IAttackableUnit selfUnit, IAttackableUnit attackerUnit, IBuffConditionData buffConditionData ) : base( casterUnit, targetUnit, selfUnit, attackerUnit, buffConditionData )
        {
        }

        public override BuffConditionType GetType()
        {
            return BuffConditionType.Always;
        }

        public override bool IsSatisfy()
        {
            return true;
        }
    }
}
