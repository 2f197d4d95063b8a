/*
 * A condition checked against up to four units (caster, target, self and attacker) plus its data
 * row, with IsSatisfy giving the result.
 */
namespace CombatSystem.Core
{
    public interface IBuffCondition
    {
        /// <summary>
        /// Returns the condition kind, not a System.Type; on an implementing class this method
        /// hides object.GetType.
        /// </summary>
        public BuffConditionType GetType();
        
        public IAttackableUnit CasterUnit { get; set; }
        public IAttackableUnit TargetUnit { get; set;}
        public IAttackableUnit SelfUnit { get; set;}
        public IAttackableUnit AttackerUnit { get; set;}

        public IBuffConditionData BuffConditionData { get; set; }
        public bool IsSatisfy();
    }
}
