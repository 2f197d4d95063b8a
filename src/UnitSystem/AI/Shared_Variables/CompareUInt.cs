/*
 * Behavior-tree condition that succeeds only when the two serialized shared uint values are
 * exactly equal, fails on any difference, and changes neither value.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
namespace CombatSystem.GamePlay.AI
{
    public class CompareUInt : Conditional
    {
        [SerializeField]
        private SharedUInt value;
        [SerializeField]
        private SharedUInt targetValue;
        public override TaskStatus OnUpdate()
        {
            if (targetValue.Value != value.Value)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }

    }
}
