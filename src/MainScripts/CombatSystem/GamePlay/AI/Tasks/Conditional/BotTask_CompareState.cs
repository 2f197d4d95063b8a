/*
 * Condition task that succeeds only when the game controller's current state equals state; with no
 * controller or state holder, the comparison uses the enum's zero value instead.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace CombatSystem.GamePlay.AI
{
    public class CompareCurrentGameState : Conditional
    {
        public GameStates state;

        public override TaskStatus OnUpdate()
        {
            if ((GameController.Instance?.GameControllerStates?.CurrentStates).GetValueOrDefault() != state)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }
}
