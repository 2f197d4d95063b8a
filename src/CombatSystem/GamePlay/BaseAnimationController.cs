/*
 * No-op base for animation control: every method is virtual and empty, so a component of this type
 * accepts every call and does nothing until a subclass overrides it. CharacterAnimationController
 * overrides all of these methods. ObstacleAnimationController overrides only the trigger and bool
 * calls and leaves the rest as no-ops.
 */
using System.Collections.Generic;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    /// <summary>
    /// Base class for handling play animation in the game world.
    /// </summary>
    public class BaseAnimationController : MonoBehaviour, IAnimationController
    {
        /// <summary>
        /// Load clips into animation event base on defined animation names.
        /// </summary>
        public virtual void LoadAnimations(KeyValuePair<string, AnimationClip>[] animationInfos)
        {
        }

        public virtual void PlayTriggerAnimation(string animation, float speed = 1f)
        {
        }

        public virtual void ResetTriggerAnimation(string animation)
        {
        }

        /// <summary>
        /// In the subclasses shown, pausing clears the bool and playing sets it, and both also
        /// write a float named '&lt;name&gt;_speed'.
        /// </summary>
        public virtual void PauseBoolAnimation(string animation, float speed = 1f)
        {
        }

        public virtual void PlayBoolAnimation(string animation, float speed = 1f)
        {
        }

        public virtual void SetLayerWeight(int layer, float weight)
        {
        }

        public virtual void SetAnimator(Animator animator)
        {
        }

        public virtual void SetAnimatorController(RuntimeAnimatorController controller)
        {
       
        }

        public virtual void SetFloatAnimator(string name, float value)
        {

        }

        public virtual void SetIntAnimator(string name, int value)
        {

        }
    }
}
