/*
 * A single effect inside a buff, tied to its owning IBuff, its source and target units and its
 * data row, with add, trigger and end hooks and a stack count.
 */
namespace CombatSystem.Core
{
    public interface IBuffEffect : IUpdate
    {
        /// <summary>
        /// Returns the effect kind, not a System.Type; on an implementing class this method hides
        /// object.GetType.
        /// </summary>
        BuffEffectType GetType();
        IAttackableUnit FromUnit { get; }
        IAttackableUnit TargetUnit { get; }
        IBuffEffectData BuffEffectData { get; }
        IBuff Buff { get; }
        float TimeEslapse { get; }
        int StackCount { get; }

        void OnAdd();
        void OnTrigger();
        /// <summary>
        /// A call with no arguments binds to the parameterless OnTrigger, not to this overload with
        /// a default.
        /// </summary>
        void OnTrigger(IBuffEffectEventTriggerInfo triggerData = null);
        void OnEnd();
        void SetStackCount(int newStackCount);
    }
}
