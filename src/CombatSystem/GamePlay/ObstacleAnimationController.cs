/*
 * Plays trigger and bool animations on an Animator assigned in the Inspector, writing a
 * '<name>_speed' float with each; every other call stays a base no-op.
 */
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class ObstacleAnimationController : BaseAnimationController
    {
        /// <summary>
        /// Must be assigned in the Inspector, because the inherited SetAnimator does nothing here;
        /// when it is missing, every call returns early.
        /// </summary>
        [SerializeField] Animator animator;

        public override void PlayTriggerAnimation(string animation, float speed = 1)
        {
            if (animator == null) return;
            animator.SetFloat(animation + "_speed", speed);
            animator.SetTrigger(animation);
        }

        public override void PauseBoolAnimation(string animation, float speed = 1)
        {
            if (animator == null) return;
            animator.SetBool(animation, false);
            animator.SetFloat(animation + "_speed", speed);
        }

        public override void PlayBoolAnimation(string animation, float speed = 1)
        {
            if (animator == null) return;
            animator.SetBool(animation, true);
            animator.SetFloat(animation + "_speed", speed);
        }
    }
}
