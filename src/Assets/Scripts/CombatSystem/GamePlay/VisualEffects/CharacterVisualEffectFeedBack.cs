/*
 * Gives a character visual feedback for being hit and for dying. A hit switches the
 * _Fresnel_Active flag on every part material for 100 ms, limited by a cooldown that Update counts
 * down. CancelHitEffect ends a running flash early. Death freezes the animator, pushes the victim
 * through a knockback dash using dash objects created in Start and reused, then restores the
 * animator speed after a freeze time.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.UIManager.Components;
using DG.Tweening;
using ScriptableObjectArchitecture;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class CharacterVisualEffectFeedBack : AVisualEffectFeedBack
    {
        [SerializeField] private FloatVariable hitEffectCooldown;
        [SerializeField] private IntVariable deathAnimationFreezeTime;
        [SerializeField] private FloatVariable deathSufferSpeed;
        [SerializeField] private FloatVariable deathSufferDistance;

        /// <summary>
        /// Seconds left before another hit flash may start. Zero means ready, and OnEnable resets
        /// it so a re-enabled character can flash at once.
        /// </summary>
        private float currentHitEffectCooldown;
        private IDashParameter dashParameter;
        private IDashMetadata dashMetadata;
        private CancellationTokenSource cancellationTokenSource;

        private void Start()
        {
            dashParameter = new DashParameter();
            dashMetadata = new DashMetaData();
        }

        private void OnEnable()
        {
            currentHitEffectCooldown = 0;
        }

        private void Update()
        {
            // At zero the countdown stays idle. Otherwise it drops by frame time and stops at
            // zero, so 0.25 with 0.016 s frames reaches zero on the sixteenth frame.
            if (currentHitEffectCooldown == 0)
                return;

            currentHitEffectCooldown = Mathf.Max(0, currentHitEffectCooldown - Time.deltaTime);
        }

        public override void PlayDeathEffect(ICharacterDieParameter dieParameter, Action callback = null)
        {
            
        }
        
        private Vector3 GetDeathKnockBackDirection(ICharacterDieParameter dieParameter)
        {
            try
            {
                // A live killer pushes the body straight away from itself: a killer at (0,0,0) and
                // a victim at (3,0,4) give (0.6,0,0.8). With no live killer, or if this throws,
                // the body moves backward from its facing.
                if (dieParameter.Killer != null && !dieParameter.Killer.IsDead)
                {
                    return Vector3.Normalize(dieParameter.Victim.Position - dieParameter.Killer.Position);
                }
                else
                {
                    return -dieParameter.Victim.FaceDirection;
                }
            }
            catch (Exception)
            {
                return -dieParameter.Victim.FaceDirection;
            }
        }

        private float GetDeathKnockBackSpeed()
        {
            return deathSufferSpeed.Value;
        }

        protected virtual float GetDeathKnockBackCalculatedDistance(ICharacterDieParameter dieParameter)
        {
            var victim = dieParameter.Victim;
            // This is the distance actually travelled. The helper gets the requested end point,
            // the character radius and the obstacle mask, and the result is the distance from the
            // victim to the position it returns.
            var finalPosition = Helper.GameplayHelper.GetDashFinalPosition(
                victim.Position,
                victim.Position + GetDeathKnockBackDirection(dieParameter) * GetDeathKnockBackDistance(),
                victim.MoveController.CharacterRadius,
                victim.MoveController.GetObstacleLayerMask());

            return (finalPosition - victim.Position).magnitude;
        }

        private float GetDeathKnockBackDistance()
        {
            return deathSufferDistance;
        }

        public override async Task PlayDeathEffectAsync(ICharacterDieParameter dieParameter)
        {
            if (GraphicObject == null || GraphicObject.Animator == null)
                return;

            // The old speed is saved so the freeze can be undone.
            var lastAnimatorSpeed = GraphicObject.Animator.speed;

            GraphicObject.Animator.speed = 0;
            // The metadata is shared across deaths, so it is cleared before each dash.
            dashMetadata.DashedDistance = 0;
            dashMetadata.HitCount = 0;
            dashMetadata.ObjectsHit.Clear();

            dashParameter.GetDirection = () => GetDeathKnockBackDirection(dieParameter);
            dashParameter.GetEstimateDistance = GetDeathKnockBackDistance;
            dashParameter.GetCalculatedDistance = () => GetDeathKnockBackCalculatedDistance(dieParameter);
            dashParameter.GetSpeed = GetDeathKnockBackSpeed;
            dashParameter.DashMetaData = dashMetadata;
            // With this set, the dash uses the obstacle-aware distance instead of the estimate.
            dashParameter.UseCalculatedDistance = true;

            dieParameter.Victim.MoveController.DoDashingJob(dashParameter);

            await UniTask.Delay(deathAnimationFreezeTime.Value);

            // The graphic may be gone after the wait, so it is checked again, and any exception is
            // only logged.
            try
            {
                if (GraphicObject != null && GraphicObject.Animator != null)
                {
                    GraphicObject.Animator.speed = lastAnimatorSpeed;
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }

        public override void PlayHitEffect(Action callback = null)
        {
        }

        /// <summary>
        /// Cancelling makes the pending delay throw, which ends the flash early. The finally block
        /// still turns the flag off.
        /// </summary>
        public void CancelHitEffect()
        {
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Cancel();
            }
        }

        public override async Task PlayHitEffectAsync(IGraphicObject graphicObject)
        {
            if (currentHitEffectCooldown > 0)
                return;

            // The cooldown starts even if no material is found below.
            currentHitEffectCooldown = hitEffectCooldown.Value;

            // This is a deferred query, so Count and both loops each enumerate it again.
            var mainMaterials = graphicObject.GraphicPartManager.Parts.Values.Where(part => part.Graphic != null).Select(part => part.Graphic.material);

            if (mainMaterials.Count() == 0)
                return;

            foreach (var mainMaterial in mainMaterials)
            {
                mainMaterial.SetInt("_Fresnel_Active", 1);
            }

            try
            {
                cancellationTokenSource = new CancellationTokenSource();

                await UniTask.Delay(100, cancellationToken: cancellationTokenSource.Token);
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                // This runs after a normal wait, a cancel or another exception, so the flag is
                // turned off in each case.
                foreach (var mainMaterial in mainMaterials)
                {
                    mainMaterial.SetInt("_Fresnel_Active", 0);
                }
            }
        }
    }
}
