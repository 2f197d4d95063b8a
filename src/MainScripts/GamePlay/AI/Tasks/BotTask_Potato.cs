/*
 * Two action tasks that hide a bot and then bring it back near the local character. BotPotatoDive
 * plays "start_run" and, 1100 ms later, turns off colliders, graphics and head UI; its OnUpdate
 * succeeds at once without waiting for that delay. BotPotatoRise moves the bot to a random clear
 * point radius away from the local character, or from the bot itself when there is none. It shows
 * an effect there, re-enables colliders, graphics and head UI, plays "end_run", and succeeds only
 * after this sequence finishes.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Core;
using CombatSystem.Core.AI;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    [TaskCategory("Potato")]
    public class BotPotatoDive : BaseBotAction
    {
        private IAttackableUnit owner;
        public override void OnStart()
        {
            // With no controller, owner stays unset and OnUpdate fails.
            if (BotCharacter == null)
            {
                return;
            }
            owner = BotCharacter.ControllingUnit;
            PlayAnim();
        }

        public override TaskStatus OnUpdate()
        {
            if (BotCharacter == null || owner == null)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }

        /// <summary>
        /// async void: nothing awaits this sequence, so the task does not wait for the delay and
        /// its exceptions do not reach the caller.
        /// </summary>
        private async void PlayAnim()
        {
            owner.PlayAnimation("start_run");
            await UniTask.Delay(1100);
            // Runs after the delay; HeadUI must be a CharacterHeadUI, or the as cast below gives
            // null and the access throws.
            owner.ColliderController.SetAllColliderActive(false);
            owner.GraphicHolder.gameObject.SetActive(false);
            (owner.HeadUI as CharacterHeadUI).gameObject.SetActive(false);
        }
    }

    [TaskCategory("Potato")]
    public class BotPotatoRise : BaseBotAction
    {
        [SerializeField] private SharedFloat radius;
        private IAttackableUnit owner;
        private bool isComplete;
        private IAttackableUnit mainCharacter;
        
        public override void OnStart()
        {
            if (BotCharacter == null)
            {
                return;
            }
            owner = BotCharacter.ControllingUnit;
            mainCharacter = BotCharacter.FindLocalCharacter();
            PlayAnim();
        }

        public override TaskStatus OnUpdate()
        {
            if (BotCharacter == null || owner == null)
            {
                return TaskStatus.Failure;
            }

            if (isComplete)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }

        private async void PlayAnim()
        {
            // Reset first so OnUpdate keeps returning Running until the final 250 ms delay has
            // passed.
            isComplete = false;
            // The unit is moved before the effect is shown, so the effect appears at the new
            // position.
            SetRisePos();
            await VfxManager.Instance.VisualizeAVfx(156, owner.Position, Quaternion.identity);
            await UniTask.Delay(500);
            owner.ColliderController.SetAllColliderActive(true);
            owner.GraphicHolder.gameObject.SetActive(true);
            (owner.HeadUI as CharacterHeadUI).gameObject.SetActive(true);
            owner.PlayAnimation("end_run");
            await UniTask.Delay(250);
            isComplete = true;
        }

        /// <summary>
        /// Tries at most 20 random points. A point is rejected when any collider within 1 unit on
        /// the obstacle layers carries an Obstacle that is not walkable. If all 20 points are
        /// rejected, the position is left unchanged.
        /// </summary>
        private void SetRisePos()
        {
            var countTest = 0;
            while (true)
            {
                var endPos = RandomEndPos();
                var nears = Physics.OverlapSphere(endPos, 1f, owner.MoveController.GetObstacleLayerMask());
                var pass = false;
                foreach (var near in nears)
                {
                    if (near.TryGetComponent(out Obstacle obstacle))
                    {
                        if (!obstacle.Walkable)
                        {
                            pass = true;
                            break;
                        }
                    }
                }

                if (!pass)
                {
                    // Candidates are probed at height 3, but the unit is placed at height 0.
                    endPos.y = 0;
                    owner.Position = endPos;
                    break;
                }

                countTest++;
                if (countTest >= 20)
                {
                    break;
                }
            }
        }

        private Vector3 RandomEndPos()
        {
            // Example: with radius 5, the point lies 5 units from the centre in a random
            // horizontal direction. If insideUnitCircle returns the origin, Normalize yields zero
            // and the point is the centre itself.
            var random = Random.insideUnitCircle;
            var direct = new Vector3(random.x, 0, random.y);
            direct.Normalize();

            var endPos = (mainCharacter != null ? mainCharacter.Position : owner.Position) + direct * radius.Value;
            endPos.y = 3;
            return endPos;
        }
    }
}
