/*
 * Forwards Unity collision and trigger messages to a serialized callback, but only when the other
 * GameObject also carries a CollisionDetector; all other contacts are dropped. The callback
 * receives the other side's detector, plus the Collision for collision messages, so each party can
 * be resolved through its own callback.
 */
using CombatSystem.Core;
using UnityEngine;
using Scripts.BehaviorTree;

namespace CombatSystem.GamePlay
{
    public class CollisionDetector : MonoBehaviour, ICollisionDetector
    {
        [SerializeField] private CollisionDetectorCallback actor;

        public IColliderCallback ColliderCallback => actor;


        /// <summary>
        /// TryGetComponent searches only the other GameObject itself, not its parents or children,
        /// so a detector placed elsewhere in that hierarchy is not found.
        /// </summary>
        public void OnCollisionEnter(Collision other)
        {
            if (other.gameObject.TryGetComponent(out CollisionDetector otherColliderDetector))
            {
                actor.CollisionEnterWith(otherColliderDetector, other);
            }
        }
        
        
        public void OnCollisionStay(Collision other)
        {
            if (other.gameObject.TryGetComponent(out CollisionDetector otherColliderDetector))
            {
                actor.CollisionStayWith(otherColliderDetector, other);
            }
        }

        public void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.TryGetComponent(out CollisionDetector otherColliderDetector))
            {
                actor.TriggerEnterWith(otherColliderDetector);
            }
        }

        public void OnTriggerExit(Collider other)
        {
            if (other.gameObject.TryGetComponent(out CollisionDetector otherColliderDetector))
            {
                actor.TriggerExitWith(otherColliderDetector);
            }
        }

        public void OnTriggerStay(Collider other)
        {
            if (other.gameObject.TryGetComponent(out CollisionDetector otherColliderDetector))
            {
                actor.TriggerStayWith(otherColliderDetector);
            }
        }
    }
}
