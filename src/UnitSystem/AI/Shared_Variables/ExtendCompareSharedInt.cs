/*
 * Behavior-tree condition that reuses the variable and compareTo shared ints inherited from
 * CompareSharedInt but picks the relation through an inspector-set compareType. Each case returns
 * Failure when the opposite relation holds and Success otherwise, so every branch ends in a
 * definite status.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks.Unity.SharedVariables;
using BehaviorDesigner.Runtime.Tasks.Unity.UnityString;
using BehaviorDesigner.Runtime.Tasks.Unity.UnityTransform;

namespace CombatSystem.GamePlay.AI
{
    public class ExtendCompareSharedInt : CompareSharedInt
    {
        public CompareType compareType;

        public override TaskStatus OnUpdate()
        {
            switch (compareType)
            {
                case CompareType.Equal:
                    if (!variable.Value.Equals(compareTo.Value))
                        return TaskStatus.Failure;
                    return TaskStatus.Success;
                case CompareType.LargeThan:
                    // Example: variable 4 and compareTo 4 give 4 <= 4, so LargeThan fails, while
                    // LargeOrEqual succeeds for the same values.
                    if (variable.Value <= compareTo.Value)
                        return TaskStatus.Failure;
                    return TaskStatus.Success;
                case CompareType.LessThan:
                    if (variable.Value >= compareTo.Value)
                        return TaskStatus.Failure;
                    return TaskStatus.Success;
                case CompareType.LargeOrEqual:
                    if (variable.Value < compareTo.Value)
                        return TaskStatus.Failure;
                    return TaskStatus.Success;
                case CompareType.LessOrEqual:
                    if (variable.Value > compareTo.Value)
                        return TaskStatus.Failure;
                    return TaskStatus.Success;

            }

            // Reached only for a compareType that no case above matches; such values succeed when
            // the two ints differ.
            return !variable.Value.Equals(compareTo.Value) ? TaskStatus.Success : TaskStatus.Failure;
        }

    }
}
