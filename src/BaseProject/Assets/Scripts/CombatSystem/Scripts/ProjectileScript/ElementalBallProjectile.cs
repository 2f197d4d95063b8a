/*
 * Keeps a projectile hovering at its target's position plus a fixed offset read from the
 * projectile data, snapping it there when it falls too far behind.
 */
using CombatSystem.Core;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class ElementalBallProjectile : ProjectileScript
    {
        public const float BLINK_DISTANCE = 5;
        public Vector3 PositionOffset { get; set; }
        
        public ElementalBallProjectile(ISpellProjectile projectile) : base(projectile)
        {
            PositionOffset = Projectile.Data.PositionOffset.GetVector3();
        }

        public override void OnUpdate(float deltaTime)
        {
            if (!Enabled)
            {
                return;
            }

            if (Projectile == null || Projectile.Target == null)
            {
                return;
            }

            // Comparing squared distances avoids a square root; at 5 units or more away, the
            // projectile jumps straight to the offset point.
            if (Vector3.SqrMagnitude(Projectile.Position - (Projectile.Target.Position + PositionOffset)) >=
                Mathf.Pow(BLINK_DISTANCE, 2))
            {
                Projectile.Position = Projectile.Target.Position + PositionOffset;
            }

            // The factor 5 × deltaTime closes that fraction of the gap each frame, about 0.083 at
            // 60 fps.
            Projectile.Position = Vector3.Lerp(Projectile.Position, Projectile.Target.Position + PositionOffset,
                5 * deltaTime);
        }
    }
}
