/*
 * Moves projectiles by translating the transform in world space, scaled by Time.deltaTime.
 * Rotation is set through the owning ISpellProjectile. Rotation overloads with a speed move a
 * fraction speed*deltaTime of the way each call, so they must be called every frame to converge;
 * overloads without speed snap at once. If BaseGameObject is not an ISpellProjectile, rotation
 * calls do nothing. StopMovement is empty because motion happens only when the move methods are
 * called.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class ProjectileMovementController : GameObjectMovementController
    {
        /// <summary>
        /// The `as` cast gives null for any other type, which the rotation methods treat as nothing
        /// to rotate.
        /// </summary>
        public ISpellProjectile projectTile { get {
            if(BaseGameObject == null) return null;
                return (BaseGameObject as ISpellProjectile);
            } }

        public override void MoveDirection(Vector3 direction, float speed)
        {
            transform.Translate(direction * speed * Time.deltaTime, Space.World);
        }

        public override void MoveToPosition(Vector3 position, float speed)
        {
            // The direction is recomputed each call. Example: speed 10 and deltaTime 0.02 give a
            // 0.2-unit step, even if less distance remains.
            transform.Translate((position - transform.position).normalized * speed * Time.deltaTime , Space.World);
        }

        public override void StopMovement()
        {
        }

        public override void RotateToAngle(Vector3 angles, float speed)
        {
            if (projectTile != null)
                projectTile.Rotation = Quaternion.Lerp(projectTile.Rotation, Quaternion.Euler(angles.x, angles.y, angles.z), speed * Time.deltaTime);
        }

        public override void RotateToAngle(Vector3 angles)
        {
            if (projectTile != null)
                projectTile.Rotation = Quaternion.Euler(angles.x, angles.y, angles.z);
        }

        public override void RotateToAngle(float x, float y, float z)
        {
            if (projectTile != null)
                projectTile.Rotation = Quaternion.Euler(x, y, z);
        }

        public override void RotateToAngle(float x, float y, float z, float speed)
        {
            if (projectTile != null)
                projectTile.Rotation = Quaternion.Lerp(projectTile.Rotation, Quaternion.Euler(x, y, z), speed * Time.deltaTime);
        }
    }
}
