/*
 * Behavior-tree action that stores a random int drawn between two shared bounds into
 * targetVariable and always succeeds.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace CombatSystem.GamePlay.AI
{
    public class RandomSharedInt : Action
    {
        public SharedInt targetVariable;
        public SharedInt randomMinValue;
        public SharedInt randomMaxValue;
        public override TaskStatus OnUpdate()
        {
            // Unity's int Range includes the min and excludes the max, so bounds 1 and 4 yield 1,
            // 2 or 3.
            targetVariable.Value = UnityEngine.Random.Range(randomMinValue.Value, randomMaxValue.Value);

            return TaskStatus.Success;
        }
    }
}
