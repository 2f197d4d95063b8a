/*
 * Drives a character's Animator, which SetAnimator supplies. LoadAnimations wraps the current
 * controller in an AnimatorOverrideController, replaces clips by key, and at the end of the frame
 * applies them and swaps the override in. Play and pause calls set the named trigger or bool
 * together with a float parameter named '<name>_speed'.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class CharacterAnimationController : BaseAnimationController
    {
        [SerializeField] AnimatorOverrideController overrideController; 
        /// <summary>
        /// Null until SetAnimator runs; until then, most calls return without effect.
        /// </summary>
        Animator animator;

        [SerializeField] AnimationClipOverrides overrideClips;


        public override void SetAnimator(Animator animator)
        {
            this.animator = animator;
        }

        public override void SetAnimatorController(RuntimeAnimatorController controller)
        {
            if (animator == null) return;
            animator.runtimeAnimatorController = controller;
        }

        public override void LoadAnimations(KeyValuePair<string, AnimationClip>[] animationInfos)
        {
            if (animator == null || animator.runtimeAnimatorController == null)
            {
                Debug.LogError("animator is null");
                return;
            }

            // Each call builds a fresh override from the animator's current controller; after a
            // previous load, that controller is the earlier override, which is then wrapped.
            overrideController = new AnimatorOverrideController(animator.runtimeAnimatorController);
            overrideController.name = animator.runtimeAnimatorController.name;
            // The list is sized to overridesCount and filled with the current clip pairs; each
            // info.Key picks the entry whose clip is replaced by info.Value.
            overrideClips = new AnimationClipOverrides(overrideController.overridesCount);
            overrideController.GetOverrides(overrideClips);

            foreach (var info in animationInfos)
            {
                overrideClips[info.Key] = info.Value;
            }

            // Applying is deferred to the end of the frame by a coroutine; StartCoroutine needs
            // this component's GameObject to be active.
            StartCoroutine(DelayToApplyOverrideAnimations());
        }

        private IEnumerator DelayToApplyOverrideAnimations()
        {
            yield return new WaitForEndOfFrame();
            overrideController.ApplyOverrides(overrideClips);
            // Swapping the controller resets the animator's state; Update(0) evaluates it at once
            // without advancing time, so the new clips take effect this frame.
            animator.runtimeAnimatorController = overrideController;
            animator.Update(0);
        }

        public override void PlayTriggerAnimation(string animation, float speed = 1)
        {
            if (animator == null) return;
            // Speed is written before the trigger: speed 2 on 'Attack' sets 'Attack_speed' to 2
            // and then fires 'Attack'.
            animator.SetFloat(animation + "_speed", speed);
            animator.SetTrigger(animation);
        }

        public override void ResetTriggerAnimation(string animation)
        {
            if (animator == null)
                return;

            animator.ResetTrigger(animation);
        }

        public override void PauseBoolAnimation(string animation, float speed = 1)
        {
            if (animator == null) return;
			// Pausing clears the bool but still writes the speed.
			animator.SetBool(animation, false);
            animator.SetFloat(animation + "_speed", speed);
        }

        public override void PlayBoolAnimation(string animation, float speed = 1)
        {
			if (animator == null) return;
			animator.SetBool(animation, true);
            animator.SetFloat(animation + "_speed", speed);
        }

        public override void SetLayerWeight(int layer, float weight)
        {
            if (animator == null)
                return;

            animator.SetLayerWeight(layer, weight);
        }

        /// <summary>
        /// There is no null check here or in SetIntAnimator: calling either before SetAnimator
        /// throws NullReferenceException.
        /// </summary>
        public override void SetFloatAnimator(string name, float value)
        {
            animator.SetFloat(name, value);
        }

        public override void SetIntAnimator(string name, int value)
        {
            animator.SetInteger(name, value);
        }
    }
}
