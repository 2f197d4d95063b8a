/*
 * Abstracts driving a Unity Animator. It takes an Animator and a controller, loads named clips,
 * and drives animation through trigger, bool, int and float parameters and layer weights.
 */
using UnityEngine;
using System.Collections.Generic;


namespace CombatSystem.Core
{
    public interface IAnimationController
    {
        void SetAnimator(Animator animator);
        
        void SetAnimatorController(RuntimeAnimatorController controller);

        /// <summary>
        /// Each pair maps a string key to an AnimationClip, so a whole set loads in one call.
        /// </summary>
        void LoadAnimations(KeyValuePair<string,AnimationClip>[] animationInfos);

        void PlayTriggerAnimation(string animation, float speed = 1f);

        void ResetTriggerAnimation(string animation);
        
        void PlayBoolAnimation(string animation, float speed = 1f);
        
        /// <summary>
        /// Takes a speed like PlayBoolAnimation, with the same default of 1.
        /// </summary>
        void PauseBoolAnimation(string animation, float speed = 1f);

        void SetLayerWeight(int layer, float weight);
        
        void SetIntAnimator(string name, int value);
        
        void SetFloatAnimator(string name, float value);
    }
}
