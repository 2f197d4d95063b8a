/*
 * Succeeds when the local character is dead or cannot be found, since a null lookup falls back to
 * true.
 */
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Core.AI;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    public class MainCharacterDied : BaseBotConditional
    {
        public override TaskStatus OnUpdate()
        {
            return BotCharacter.FindLocalCharacter()?.IsDead ?? true ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
