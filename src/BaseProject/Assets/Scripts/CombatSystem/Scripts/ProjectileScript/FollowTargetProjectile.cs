/*
 * Homes a projectile on its target by flying toward the last position where the target was seen
 * alive. On arrival it reports to the spell that fired it, and it can turn to face its flight
 * direction.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class FollowTargetProjectile : ProjectileScript
    {
        private Vector3 lastTargetPosition;
        private Vector3 direction;
        
        public FollowTargetProjectile(ISpellProjectile projectile) : base(projectile)
        {
        }

        public override void OnUpdate(float deltaTime)
        {
            if (!Enabled)
            {
                return;
            }

            if (Projectile == null || Projectile.IsAlive() == false || Projectile.Target == null)
            {
                return;
            }

            // While the target lives, the stored position is updated; after it dies, the
            // projectile keeps heading to where it last was.
            if (!(Projectile.Target?.IsDead ?? true))
            {
                lastTargetPosition = Projectile.Target.Position;
            }

            // Arrival means being within about 0.45 units (squared distance 0.2); the spell is
            // told whether the target is dead at that moment.
            if ((lastTargetPosition - Projectile.Position).sqrMagnitude <= 0.2f)
            {
                Projectile.OriginSpell?.OnSpellProjectileReachedDestination(Projectile.Target?.IsDead ?? true, Projectile);
                Projectile.SetDie();
            }
            direction = (lastTargetPosition - Projectile.Position).normalized;
            Projectile.MoveDirection(direction);

            if (Projectile.Data.FaceToFlyDirection)
            {
                Projectile.SetRotation(new Vector3(0, direction.Angle(), 0));
            }
        }
    }
}
