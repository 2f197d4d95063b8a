/*
 * Two-stage idle action for a boss. OnStart plays "idle_1". Each update fails if there is no local
 * character. Otherwise it keeps running until that character comes within distance, then plays
 * "idle_2" and adds up frame time until it reaches timeIdle2, then succeeds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    [TaskCategory("PineTreeBoss")]
    public class PineTreeIdlePhase : BaseBotAction
    {
        public SharedFloat distance;
        public SharedFloat timeIdle2;
        public SharedString animIdle1;
        public SharedString animIdle2;

        private IAttackableUnit mainCharacter;
        private bool isComplete;
        /// <summary>
        /// Only ever increased, never reset here, so time from earlier runs of this task counts
        /// toward later ones.
        /// </summary>
        private float cTime;
        
        public override void OnStart()
        {
            BotCharacter.ControllingUnit.PlayAnimation("idle_1");
            isComplete = false;
        }

        public override TaskStatus OnUpdate()
        {
            mainCharacter = BotCharacter.FindLocalCharacter();
            if (mainCharacter == null)
            {
                return TaskStatus.Failure;
            }
            
            if (!isComplete)
            {
                var dist = (mainCharacter.Position - BotCharacter.ControllingUnit.Position).sqrMagnitude;
                // Squared lengths avoid a square root: a distance of 4 matches a squared gap of 16
                // or less.
                if (dist <= Mathf.Pow(distance.Value, 2))
                {
                    BotCharacter.ControllingUnit.PlayAnimation("idle_2");
                    isComplete = true;
                }
                
                // Running is returned even on the frame the switch happens; the timer starts on
                // the next update.
                return TaskStatus.Running;
            }
            
            cTime += Time.deltaTime;
            if (cTime >= timeIdle2.Value)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }
    }
}
