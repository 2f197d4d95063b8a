/*
 * Action that marks the bot state as Idle and stops the unit's movement on start, then succeeds on
 * its first update.
 */
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Core.AI;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    public class BotIdle : BaseBotAction
    {

        public override void OnStart()
        {
            BotCharacter.State = BotState.Idle;
            BotCharacter.ControllingUnit.StopMovement();
        }

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }
    }
}
