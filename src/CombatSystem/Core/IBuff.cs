/*
 * Contract for a live buff on a target unit. It holds its data, add, trigger and end conditions
 * and a list of effects, and moves through add, trigger and end phases driven by BuffEventType
 * values. Tick, cooldown and elapsed times are exposed, and OnBuffProgress raises two floats.
 */
using System.Collections.Generic;
using UnityEngine.Events;

namespace CombatSystem.Core
{
    public interface IBuff : IUpdate
    {
        public UnityEvent<float, float> OnBuffProgress { get; }
        bool IsEventBuff { get; }
        IBuffData BuffData { get; }
        IGroupStackBuff GroupStackBuff { get; }
        IGroupCooldownBuff GroupCooldownBuff { get; }
        string Name { get; }
        float CurrentTickTime { get; }
        float CurrentCooldownTime { get; }
        float TimeElapsed { get; }
        /// <summary>
        /// Maps each contributing unit to an int, letting contributions from different sources be
        /// told apart, as IBuffData's separate same-source and different-source stack rules need.
        /// </summary>
        Dictionary<IAttackableUnit, int> StackSource { get; }
        IAttackableUnit TargetUnit { get; }
        IBuffCondition AddCondition { get; }
        IBuffCondition TriggerCondition { get; }
        IBuffCondition EndCondition { get; }
        List<IBuffEffect> BuffEffects { get; }

        void InitializeGroup(IGroupStackBuff groupStackBuff, IGroupCooldownBuff groupCooldownBuff);

        /// <summary>
        /// Each event entry point has an overload that also takes trigger info carrying the source,
        /// targets, cast, projectile and spell.
        /// </summary>
        void ProcessEvent(BuffEventType buffEventType);

        void ProcessEvent(BuffEventType buffEventType, IBuffEffectEventTriggerInfo triggerData);

        void Add();

        void Trigger(BuffEventType buffEventType);

        void Trigger(BuffEventType buffEventType, IBuffEffectEventTriggerInfo triggerData);

        void End(BuffEventType buffEventType);

        void SetEffectsStack(int stackCount);
        
        /// <summary>
        /// The optional float? override defaults to null, the same nullable type that
        /// IBuffInfo.OverrideDuration carries.
        /// </summary>
        void InitDuration(float? overrideDuration = null);

        void UpdateDuration(float timeAdd);

        void ReAdd(IAttackableUnit fromUnit, IAttackableUnit targetUnit, float? overrideDuration = null);

        void ForceEnd();

        bool IsInfinitive();

        int GetBuffID();
        
        void ResetTimeElapsed();
        
        void TryAddStack(IAttackableUnit fromUnit);
        
        int StackCount { get; }
        
        bool DecrementStackCount();
        
        void SetStacks(int newStacks);
        
        /// <summary>
        /// Active, added and ended are three separate flags rather than a single state value.
        /// </summary>
        bool IsActive { get; }
        
        bool IsAdded { get; }
        
        bool IsEnded { get; }
    }
}
