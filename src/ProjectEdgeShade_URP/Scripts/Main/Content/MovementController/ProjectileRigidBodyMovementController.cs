/*
 * Moves projectiles through Rigidbody.MovePosition instead of writing the transform, so the
 * physics step applies the motion. Each step is speed*deltaTime along a normalized direction.
 * SetPosition passes the target straight to MovePosition.
 */
using CombatSystem.Component;
using CombatSystem.Core;
using CombatSystem.GamePlay.Statistic;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class ProjectileRigidBodyMovementController : GameObjectMovementController
    {
        [SerializeField] Rigidbody rigidbody;

        public override void MoveDirection(Vector3 direction, float speed)
        {
            // The direction is normalized here, so only speed sets the step length. A zero
            // direction gives no movement.
            rigidbody.MovePosition(transform.position + direction.normalized * speed * Time.deltaTime);
        }

        public override void MoveToPosition(Vector3 position, float speed)
        {
            rigidbody.MovePosition(transform.position + (position - transform.position).normalized * speed * Time.deltaTime);
        }

        public override void SetPosition(Vector3 position)
        {
            rigidbody.MovePosition(position);
        }
    }
}
