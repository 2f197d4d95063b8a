/*
 * Runs a take-off sequence for the controlled unit and keeps the task Running until the sequence
 * finishes. OnStart resets isComplete and starts PlayAnim without awaiting it. PlayAnim sets the
 * fly animation and waits animDelay milliseconds. It then disables the colliders and head UI,
 * tweens the graphic up to height 3, waits moveDelay and sets isComplete so that OnUpdate returns
 * Success.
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
    public class BotCococopterTakeOff : BaseBotAction
    {
        public          SharedInt       animDelay;
        public          SharedInt       moveDelay;   
        private         IAttackableUnit owner;
        private         bool            isComplete;
        public override void OnStart()
        {
            if (BotCharacter == null) return;
            owner = BotCharacter.ControllingUnit;
            isComplete = false;
            PlayAnim();
        }

        public override TaskStatus OnUpdate()
        {
            // Failure when OnStart found no bot or no unit to animate.
            if (BotCharacter == null || owner == null)
                return TaskStatus.Failure;
            if(isComplete)
                return TaskStatus.Success;
            return TaskStatus.Running;
        }

        private async void PlayAnim()
        {
            owner.Animator.SetBool("isFly",true);
            owner.PlayAnimation("start_run",1f);
            await UniTask.Delay(animDelay.Value);
            owner.ColliderController.SetAllColliderActive(false);
            (owner.HeadUI as CharacterHeadUI).gameObject.SetActive(false);
            Transform graphic = owner.GraphicHolder.transform;
            // DOVirtual.Float takes seconds while UniTask.Delay takes milliseconds, hence the
            // 0.001 factor. For example, moveDelay 500 tweens for 0.5 s and the next delay also
            // lasts 500 ms, so completion matches the end of the tween. Only the graphic's y
            // changes, not the unit's position.
            DOVirtual.Float(graphic.position.y,3f, moveDelay.Value * 0.001f,  (v) =>
            {
                var p = graphic.position;
                p.y = v;
                graphic.position = p;
            }).SetEase(Ease.Linear);
            await UniTask.Delay(moveDelay.Value);
            isComplete = true;
        }
    }
}
