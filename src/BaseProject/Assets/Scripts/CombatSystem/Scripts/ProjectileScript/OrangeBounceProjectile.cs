/*
 * Moves a projectile along a parabolic arc from its start to its target position, teleporting it
 * each frame to a point computed from an advancing time value, and reports arrival to the spell
 * that fired it.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class OrangeBounceProjectile : ProjectileScript
    {
        private float maxHeight = 2;

        private float animationTime;
        private float calculatedMaxHeight;
        
        public OrangeBounceProjectile(ISpellProjectile projectile) : base(projectile)
        {
            // The height passed to the arc is absolute: start height plus 2, for example 3 when
            // the start y is 1.
            calculatedMaxHeight =  projectile.StartPosition.y + maxHeight;
        }

        public override void OnUpdate(float deltaTime)
        {
            if (!Enabled)
            {
                return;
            }

            if (Projectile == null || Projectile.IsAlive() == false)
            {
                return;
            }

            if ((Projectile.TargetPosition - Projectile.Position).sqrMagnitude <= 0.2f)
            {
                Projectile.OriginSpell?.OnSpellProjectileReachedDestination(false, Projectile);
                Projectile.SetDie();
                return;
            }

            // Speed is capped at 2, and the time value wraps at the arc height.
            var speed = Mathf.Min(Projectile.Speed, 2);
            animationTime += deltaTime * speed;
            animationTime %= calculatedMaxHeight;
            Projectile.TeleportTo(MathParabola.Parabola(Projectile.StartPosition, Projectile.TargetPosition, calculatedMaxHeight, animationTime));
        }
    }
}
