/*
 * Circles a projectile around a Transform on the horizontal plane at a set radius, turning it to
 * look at the centre each frame. The target and radius are set by callers after construction, and
 * nothing moves until a live target exists.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class OrbitProjectile : ProjectileScript
    {
        public Transform OrbitTarget { get; private set; }
        public float OrbitRadius { get; private set; }

        protected float currentOrbitAngle;
        protected Vector3 rotationDirect;
        
        public OrbitProjectile(ISpellProjectile projectile) : base(projectile)
        {
            currentOrbitAngle = 0;
            rotationDirect = Vector3.zero;
        }

        public void SetOrbitTarget(Transform target)
        {
            OrbitTarget = target;
        }
        
        public void SetOrbitRadius(float orbitRadius)
        {
            OrbitRadius = orbitRadius;
            // The radius becomes the z of an offset vector that is rotated around the y axis; with
            // radius 0, the projectile sits on the centre.
            rotationDirect.z = orbitRadius;
        }

        public override void OnUpdate(float deltaTime)
        {
            if (!Enabled)
            {
                return;
            }

            if (Projectile == null || Projectile.IsAlive() == false || !OrbitTarget)
            {
                return;
            }

            // Speed is treated as degrees per second, and the angle wraps at 360.
            currentOrbitAngle += Projectile.Speed * deltaTime;
            currentOrbitAngle %= 360;

            Projectile.Position = OrbitTarget.position + Quaternion.Euler(0, currentOrbitAngle, 0) * rotationDirect;
            Projectile.GameObject.transform.LookAt(OrbitTarget, Vector3.up);
        }
    }
}
