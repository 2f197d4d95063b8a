/*
 * A stun buff effect that, when triggered, adds a stun modifier to the target, switches it to the
 * stun animation, interrupts its current spell and halts its movement. When it ends, it undoes
 * this. The effect listens for game-state changes so that clearing a level ends it. A target whose
 * IgnoreStun status reads true skips both the add and trigger steps.
 */
using CombatSystem.Core;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class StunEffect : ABuffEffect
    {
        public StunEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit,
            IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
            APIEventManager.Dispatcher.RegisterListener(EventID.GameStateChanged, OnGameStateChanged);
        }

        ~StunEffect()
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.GameStateChanged, OnGameStateChanged);
        }

        private void OnGameStateChanged(object obj)
        {
            // The event payload is cast straight to GameStates, so GameStateChanged listeners must
            // receive a GameStates value.
            if (((GameStates)obj) == GameStates.LevelCleared)
            {
                OnEnd();
            }
        }

        public override BuffEffectType GetType()
        {
            return BuffEffectType.Stun;
        }

        public override void OnAdd()
        {
            APIEventManager.Dispatcher.RegisterListener(EventID.GameStateChanged, OnGameStateChanged);
            // An immune target returns before base.OnAdd runs, so none of the base add behaviour
            // applies to it.
            if (TargetUnit?.Status?.IgnoreStun?.GetValue() == true)
            {
                return;
            }

            base.OnAdd();
            Debug.Log("ON ADD STUNNNN");
        }

        public override void OnTrigger()
        {
            if (TargetUnit?.Status?.IgnoreStun?.GetValue() == true)
            {
                return;
            }

            base.OnTrigger();
            Debug.Log("TRIGGER STUNNNN");
            TriggerStun();
        }

        /// <summary>
        /// A dead target gets no modifier, so OnEnd's early return for dead units keeps adding and
        /// removing in balance.
        /// </summary>
        private void TriggerStun()
        {
            if (TargetUnit.IsDead)
            {
                return;
            }

            TargetUnit.Status.Stun.AddModifier();

            TargetUnit.AnimationController.ResetTriggerAnimation(AnimationStates.hit.ToString());
            TargetUnit.AnimationController.PlayBoolAnimation(AnimationStates.stun.ToString());

            // The spell is interrupted before the reference is cleared, so the unit will not
            // resume it after the stun.
            TargetUnit.CurrentSpell?.Interrupt();
            TargetUnit.CurrentSpell = null;

            TargetUnit.StopMovement();
        }

        public override void OnEnd()
        {
            base.OnEnd();
            APIEventManager.Dispatcher.RemoveListener(EventID.GameStateChanged, OnGameStateChanged);
            Debug.Log("ON END STUNNNN");
            if (TargetUnit.IsDead)
            {
                return;
            }

            // One modifier is removed per stack; with StackCount 2, two modifiers come off.
            for (int i = 0; i < StackCount; i++)
            {
                TargetUnit.Status.Stun.RemoveModifier();
            }

            // Stun can stay true after this removal when other stun modifiers remain, and then the
            // unit stays frozen and keeps its stun animation.
            if (TargetUnit.Status.Stun.GetValue() == false)
            {
                TargetUnit.AnimationController.PauseBoolAnimation(AnimationStates.stun.ToString());
                TargetUnit.StartMovement();
            }
        }
    }
}
