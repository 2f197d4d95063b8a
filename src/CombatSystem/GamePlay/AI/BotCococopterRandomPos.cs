/*
 * Picks a ground-level point at a fixed distance from the controlled unit, in a random direction,
 * and writes it into a shared variable for later tasks. OnStart does the search once. OnUpdate
 * only returns Failure when no unit was found, and Success otherwise. Up to 20 candidates are
 * tried, and any candidate whose 1-unit sphere overlaps a non-walkable Obstacle is rejected. If
 * every try is rejected, the unit's own position is used.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    [TaskCategory("Cococopter")]
    public class BotCococopterRandomPos:BaseBotAction
    {
        [SerializeField] private SharedVector3 randomPos;
        [SerializeField] private SharedFloat   radius;
        private         IAttackableUnit        owner;
        public override void OnStart()
        {
            if (BotCharacter == null) return;
            owner = BotCharacter.ControllingUnit;
            if (owner == null)
                return;
            SetRandomPos();
        }
        public override TaskStatus OnUpdate()
        {
            if (owner == null)
                return TaskStatus.Failure;
            return TaskStatus.Success;
        }

        /// <summary>
        /// Normalizing the flattened inside-circle sample puts the point exactly radius away on the
        /// XZ plane, not anywhere inside the circle. For example, radius 5 gives a point 5 units
        /// from the unit, with y forced to 0. A zero sample normalizes to zero and gives the unit's
        /// own spot.
        /// </summary>
        private Vector3 RandomEndPos()
        {
            var offset = Random.insideUnitCircle;
            Vector3 offset2 = new Vector3(offset.x,0,offset.y);
            offset2 = offset2.normalized;
            var endPos = owner.Position + offset2 * radius.Value;
            endPos.y = 0;
            return endPos;
        }

        private void SetRandomPos()
        {
            int length = 0;
            do
            {
                var endPos = RandomEndPos();
                // Only colliders on the move controller's obstacle layers are checked. A hit with
                // no Obstacle component, or with a walkable one, does not reject the point.
                var hitColliders = Physics.OverlapSphere(endPos,1f,owner.MoveController.GetObstacleLayerMask());
                var isPass = false;
                foreach (var item in hitColliders)
                {
                    if (item.TryGetComponent<Obstacle>(out var o))
                    {
                        if (!o.Walkable)
                        {
                            isPass = true;
                            break;
                        }
                    }
                }

                if (!isPass)
                {
                    endPos.y   = 0;
                    randomPos.Value = endPos;
                    return;
                }

                length++;
            } while (length < 20);

            // After 20 rejected tries, the target stays at the unit's current position.
            randomPos.Value = owner.Position;
        }
    }
}
