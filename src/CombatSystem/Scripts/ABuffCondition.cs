/*
 * Abstract base for buff conditions. It stores the caster, target, self and attacker units plus
 * the condition data given to the constructor. Subclasses supply the condition kind and the yes/no
 * check.
 */
using CombatSystem.Core;

namespace CombatSystem.Scripts
{
    public abstract class ABuffCondition : IBuffCondition
    {
        public IAttackableUnit CasterUnit { get; set; }
        public IAttackableUnit TargetUnit { get; set; }
        public IAttackableUnit SelfUnit { get; set; }
        public IAttackableUnit AttackerUnit { get; set; }
        public IBuffConditionData BuffConditionData { get; set; }

        protected ABuffCondition(IAttackableUnit casterUnit, IAttackableUnit targetUnit, IAttackableUnit selfUnit, IAttackableUnit attackerUnit, IBuffConditionData buffConditionData)
        {
            CasterUnit = casterUnit;
            TargetUnit = targetUnit;
            SelfUnit = selfUnit;
            AttackerUnit = attackerUnit;
            BuffConditionData = buffConditionData;
        }

        public abstract BuffConditionType GetType();
        /// <summary>
        /// Subclasses decide which of the stored units to test. BulletCondition reads TargetUnit
        /// and HpCondition reads SelfUnit.
        /// </summary>
        public abstract bool IsSatisfy();
    }
}
