/*
 * Keeps the CharacterController, a capsule collider, the NavMeshAgent and the child colliders of
 * an AI unit in step.
 */
using UnityEngine;
using UnityEngine.AI;

namespace CombatSystem.GamePlay
{
    public class AIColliderController : CCColliderController
    {
        [SerializeField] private CapsuleCollider characterCollider;
        [SerializeField] private NavMeshAgent navMeshAgent;

        Collider[] allCollider;

        /// <summary>
        /// Caches colliders once, including inactive ones and any on this object. Before Awake the
        /// cache is null, so SetAllColliderActive then changes only the CharacterController and
        /// capsule.
        /// </summary>
        private void Awake()
        {
            allCollider = GetComponentsInChildren<Collider>(true);
        }
        public override void SetColliderRadius(float value)
        {
            base.SetColliderRadius(value);
            characterCollider.radius = value;
            navMeshAgent.radius = value;
        }

        public override void SetAllColliderActive(bool value)
        {
            base.SetAllColliderActive(value);
            characterCollider.enabled = value;

            if (allCollider != null)
            {
                foreach (var col in allCollider)
                {
                    col.enabled = value;
                }
            }
        }


    }
}
