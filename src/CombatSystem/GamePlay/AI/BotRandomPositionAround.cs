/*
 * Writes into targetVariable a point offset from the controlled unit by an independent random
 * amount on each axis, within plus or minus randomRange, and succeeds at once.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    /// <summary>
    /// Random a position around owner and set it to shared variable
    /// </summary>
    public class BotRandomPositionAround : BaseBotAction
    {
        public SharedVector3    randomRange;
        public SharedVector3    targetVariable;

        private Vector3         randomPosition;
        
        public override TaskStatus OnUpdate()
        {
            // Each axis is drawn separately, so the offset falls in a box, not a sphere. For
            // example, range (3,0,3) gives x and z in [-3,3] and a y offset of 0.
            randomPosition.x = Random.Range(-randomRange.Value.x, randomRange.Value.x);
            randomPosition.y = Random.Range(-randomRange.Value.y, randomRange.Value.y);
            randomPosition.z = Random.Range(-randomRange.Value.z, randomRange.Value.z);
            
            targetVariable.Value = BotCharacter.ControllingUnit.Position + randomPosition;
            return TaskStatus.Success;
        }
    }
}
