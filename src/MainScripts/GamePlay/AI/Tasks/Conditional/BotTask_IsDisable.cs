/*
 * Condition that succeeds only while the unit's Stun status reports true; no other status effect
 * is checked.
 */
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Core.AI;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    public class IsDisabled : BaseBotConditional
    {
        public override TaskStatus OnUpdate()
        {
            if (!BotCharacter.ControllingUnit.Status.Stun.GetValue())
            {
                return TaskStatus.Failure;
            }
            
            return TaskStatus.Success;
        }
    }
}
