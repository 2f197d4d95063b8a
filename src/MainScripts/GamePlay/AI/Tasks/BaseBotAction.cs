/*
 * Two abstract bases, one for action tasks and one for conditional tasks. Each finds the
 * BotController on the task's GameObject once, in OnAwake, and exposes it as BotCharacter.
 * Subclasses that override OnAwake must call base.OnAwake, or BotCharacter stays null and their
 * updates will throw.
 */
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Core;
using CombatSystem.Core.AI;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    public abstract class BaseBotAction : Action, IBotTask
    {
        private BotController botController;
        public IBotController BotCharacter => botController;
        
        public override void OnAwake()
        {
            base.OnAwake();
            if (botController == null)
            {
                botController = GetComponent<BotController>();
            }
        }
    }

    public abstract class BaseBotConditional : Conditional, IBotTask
    {
        private BotController botController;
        public IBotController BotCharacter => botController;
        
        public override void OnAwake()
        {
            base.OnAwake();
            if (botController == null)
            {
                botController = GetComponent<BotController>();
            }
        }
    }
}
