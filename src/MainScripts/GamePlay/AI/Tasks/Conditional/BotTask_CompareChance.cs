/*
 * Condition that rolls GameHelper.Chance with the shared chance value and succeeds when the roll
 * passes; each evaluation rolls again.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace CombatSystem.GamePlay.AI
{
    public class CompareChance : Conditional
    {
        public SharedFloat chance;

        public override TaskStatus OnUpdate()
        {
            var success = GameHelper.Chance(chance.Value);
            if (!success)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }
}
