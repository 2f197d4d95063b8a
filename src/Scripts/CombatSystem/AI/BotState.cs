/*
 * Bot AI states with fixed explicit values: idle, chasing and dead.
 */
namespace CombatSystem.Core.AI
{
    public enum BotState
    {
        Idle = 0,
        Chase = 1,
        Die = 2
    }
}
