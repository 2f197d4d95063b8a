/*
 * Behavior-tree action that writes the fixed inspector uint targetValue into the shared
 * targetVariable through SetValue and always reports Success.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace CombatSystem.GamePlay.AI
{
    public class SetSharedUint : Action
    {
        public uint targetValue;
        public SharedUInt targetVariable;

        public override TaskStatus OnUpdate()
        {
            targetVariable.SetValue(targetValue);
            return TaskStatus.Success;
        }
    }
}
