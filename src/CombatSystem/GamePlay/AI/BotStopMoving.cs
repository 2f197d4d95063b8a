using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Core.AI;

namespace CombatSystem.GamePlay.AI
{
    /// <summary>
    /// Stop moving and set bot to idle state
    /// </summary>
    public class BotStopMoving : BaseBotAction
    {
        public override void OnStart()
        {
            base.OnStart();
            // State and movement change on start, so OnUpdate can succeed on the first tick.
            BotCharacter.State = BotState.Idle;
            BotCharacter.ControllingUnit.StopMovement();
        }

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }
    }
}
