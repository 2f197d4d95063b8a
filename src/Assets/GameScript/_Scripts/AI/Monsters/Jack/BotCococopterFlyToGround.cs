/*
 * Behavior Designer action that brings a flying unit back to the ground. On start it lowers the
 * unit's graphic holder to height 0 and, after 470 ms, turns its colliders and head UI back on.
 * Meanwhile the task counts down flyInterval seconds and then succeeds. The landing runs on its
 * own async path, not tied to the task's status.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    [TaskCategory("Cococopter")]
    public class BotCococopterFlyToGround : BaseBotAction
    {
        /// <summary>
        /// Seconds the task stays Running, read once in OnStart.
        /// </summary>
        [SerializeField] private SharedFloat         flyInterval;
        private                  float               timer;
        private                  IAttackableUnit     owner;
        /// <summary>
        /// With no bot or controlling unit nothing plays, and OnUpdate then returns Failure.
        /// </summary>
        public override void OnStart()
        {
            if (BotCharacter == null) return;
            owner = BotCharacter.ControllingUnit;
            if (owner == null)
                return;
            timer = flyInterval.Value;
            PlayFlyToGroundAnim();
        }

        public override TaskStatus OnUpdate()
        {
            if (BotCharacter == null || owner == null)
                return TaskStatus.Failure;
            timer -= Time.deltaTime;
            if (timer <= 0)
                return TaskStatus.Success;
            return TaskStatus.Running;
        }

        /// <summary>
        /// Takes off: raises the graphic to y = 3 over one second, with colliders and head UI
        /// hidden.
        /// </summary>
        private void PlayFlyAnim()
        {
            owner.Animator.SetBool("isFly",true);
            owner.PlayAnimation("start_run",1f);
            owner.ColliderController.SetAllColliderActive(false);
            (owner.HeadUI as CharacterHeadUI).gameObject.SetActive(false);
            Transform graphic = owner.GraphicHolder.transform;
            DOVirtual.Float(graphic.position.y,3f, 1,  (v) =>
            {
                var p = graphic.position;
                p.y = v;
                graphic.position = p;
            });
        }
        private async void PlayFlyToGroundAnim()
        {
            Transform graphic = owner.GraphicHolder.transform;
            float currentY = graphic.position.y;
            owner.Animator.SetBool("isFly", false);
            owner.PlayAnimation("start_run", 1f);
            // 470 * 0.001 gives 0.47 s, matching the 470 ms delay below, so colliders return as
            // the tween lands.
            DOVirtual.Float(currentY, 0, 470 * 0.001f,  (v) =>
            {
                var p = graphic.position;
                p.y = v;
                graphic.position = p;
            }).SetEase(Ease.InCubic);
            await UniTask.Delay(470);
            owner.ColliderController.SetAllColliderActive(true);
            (owner.HeadUI as CharacterHeadUI).gameObject.SetActive(true);
        } 
    }
}
