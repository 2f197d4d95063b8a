/*
 * Lets an AI task reach the IBotController of the bot it works for.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace CombatSystem.Core.AI
{
    public interface IBotTask
    {
        IBotController BotCharacter { get; }
    }
}
