/*
 * Condition that succeeds while the bot's own unit reports IsDead and fails otherwise, checked
 * again on every update.
 */
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Core.AI;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    public class BotDied : BaseBotConditional
    {
        public override TaskStatus OnUpdate()
        {
            if (!BotCharacter.ControllingUnit.IsDead)
            {
                return TaskStatus.Failure;
            }
            return TaskStatus.Success;
        }
    }
}
