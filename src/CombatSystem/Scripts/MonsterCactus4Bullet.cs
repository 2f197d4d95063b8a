/*
 * Flies a bullet in two phases. First it climbs along its start direction to a point 20 units
 * away. There it locks the target's position, dropped to y = 0, and optionally shows a ground
 * indicator. It then flies toward that locked point. Reaching either point within a 0.2 squared
 * distance ends the current phase. The indicator is returned to its pool when the projectile dies.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class MonsterCactus4Bullet : ProjectileScript
    {
        private float maxHeight = 20;


        /// <summary>
        /// This is a world-space apex point, not a height: a start at (0,0,0) with direction
        /// (0,1,0) gives (0,20,0).
        /// </summary>
        private Vector3 calculatedMaxHeight;
        private Vector3 targetLastPosition;
        private bool trackedTarget;
        private float directionAngle;
        private SpellIndicatorVisualizer indicator;

        public MonsterCactus4Bullet(ISpellProjectile projectile) : base(projectile)
        {
            calculatedMaxHeight = projectile.StartPosition + (projectile.StartDirection * maxHeight);
        }

        /// <summary>
        /// Returning the indicator to the pool and clearing the field stops a dead bullet from
        /// leaving its warning on the ground.
        /// </summary>
        public override void OnProjectileSetDie()
        {
            base.OnProjectileSetDie();
            if (indicator)
            {
                indicator.PoolRemove();
                indicator = null;
            }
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

            // Once tracking, the bullet heads for the position saved at the apex, so a target that
            // moves later is not followed.
            if (trackedTarget)
            {
                if (Vector3.SqrMagnitude(targetLastPosition - Projectile.Position) <= 0.2f)
                {
                    Projectile.OriginSpell?.OnSpellProjectileReachedDestination(false, Projectile);
                    Projectile.SetDie();
                }
                Projectile.MoveDirection((targetLastPosition - Projectile.Position).normalized);
            }
            else
            {
                if (Vector3.SqrMagnitude(calculatedMaxHeight - Projectile.Position) < 0.2f)
                {
                    // Without a target at the apex, the spell gets a reached call with the flag
                    // set to true and the bullet dies without descending.
                    if (Projectile.Target == null)
                    {
                        Projectile.OriginSpell?.OnSpellProjectileReachedDestination(true, Projectile);
                        Projectile.SetDie();
                        return;
                    }

                    targetLastPosition = Projectile.Target.Position;
                    targetLastPosition.y = 0;

                    // The indicator is shown only while the caster is alive.
                    if (Projectile.OriginSpell != null && Projectile.OriginSpell.Owner.IsDead == false)
                    {
                        ShowIndicator();
                    }
                    
                    trackedTarget = true;
                    return;
                }

                Projectile.MoveDirection(Projectile.StartDirection);

                // The bullet faces its start direction only while climbing.
                if (Projectile.Data.FaceToFlyDirection)
                {
                    Projectile.GameObject.transform.LookAt(Projectile.GameObject.transform.position + Projectile.StartDirection);
                }
            }
        }

        private void ShowIndicator()
        {
            // A missing or empty indicator config list means no indicator; only the first entry is
            // used.
            if (Projectile.OriginSpell.SpellData.RangeIndicatorConfig == null || Projectile.OriginSpell.SpellData.RangeIndicatorConfig.Length == 0)
            {
                return;
            }

            var config = Projectile.OriginSpell.SpellData.RangeIndicatorConfig[0];
            var dis = Vector3.Magnitude(targetLastPosition - Projectile.Position);
            var speed = Projectile.Speed;
            // The indicator lasts for the expected flight time: with 10 units to go at speed 5, it
            // shows for 2 seconds.
            var t = dis / speed;
            config.Duration = t;
            
            
            // The new cast info copies the projectile's cast info but swaps in the locked ground
            // point, so the indicator marks where the bullet will land.
            var castInfo = new CastInfo();
            castInfo.TargetPosition = targetLastPosition;
            castInfo.Target = Projectile.CastInfo.Target;
            castInfo.From = Projectile.CastInfo.From;
            castInfo.CastDirection = Projectile.CastInfo.CastDirection;
            castInfo.Damage = Projectile.CastInfo.Damage;
            castInfo.AffectBuffs = Projectile.CastInfo.AffectBuffs;
            castInfo.DontApplyElectroEffect = Projectile.CastInfo.DontApplyElectroEffect;

            var e = new TriggerSpellIndicatorEventData(config, castInfo, Projectile.OriginSpell.SpellData);
            indicator = SpellIndicatorManager.Instance.ShowSpellIndicator(e);
        }
    }
}
