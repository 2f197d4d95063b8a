/*
 * Behavior-tree action that adds the inherited targetValue to targetVariable instead of
 * overwriting it, so each run adds again: 3 plus 2 leaves 5, a second run leaves 7.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Unity.SharedVariables;
using BehaviorDesigner.Runtime.Tasks.Unity.UnityString;
using BehaviorDesigner.Runtime.Tasks.Unity.UnityTransform;
using BehaviorDesigner.Runtime;
namespace CombatSystem.GamePlay.AI
{
    public class ExtendSetSharedInt : SetSharedInt
    {
        public override TaskStatus OnUpdate()
        {
            targetVariable.Value += targetValue.Value;
            return TaskStatus.Success;
        }
    }
}
