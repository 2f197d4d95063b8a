/*
 * Bounces a spell's projectile to another unit on trigger hits. A hit must pass checks for
 * cooldown, weapon use, projectile life, a repeated unit and target validity. The script then
 * starts the cooldown and finds the nearest valid unit within RicochetRange of the victim that the
 * projectile has not hit. It launches a target-following projectile from the victim, with damage
 * scaled by the RicochetDamages entry for the current bounce. OnUpdate counts the cooldown down,
 * and each new projectile inherits the collided list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using CombatSystem.Content;

namespace CombatSystem.Scripts
{
    public class RicochetSpellScript : ISpellScript, IUpdate, ISpellBehavior
    {
        /// <summary>
        /// Seconds left before another ricochet may start. This script's projectiles share it, so
        /// one bounce blocks bounces from all of them until it runs out.
        /// </summary>
        private float currentCooldown = 0;
        public ISpell Spell { get; private set; }
        public bool MustBeUsedByWeapon { get; private set; }
        /// <summary>
        /// One damage multiplier per bounce, indexed by the hitting projectile's RicochetTime. Its
        /// length caps how many bounces happen.
        /// </summary>
        public float[] RicochetDamages { get; private set; }
        public float RicochetRange { get; private set; }
        public float Cooldown { get; private set; }
        /// <summary>
        /// Stays true, so every ricochet projectile is created with the electro effect turned off.
        /// </summary>
        public bool DontApplyElectroEffect
        {
            get;
            private set;
        } = true;

        public RicochetSpellScript(ISpell spell, float[] ricochetDamages, float ricochetRange, float cooldown, bool mustBeUsedByWeapon = false)
        {
            this.Spell                   = spell;
            this.RicochetDamages         = ricochetDamages;
            this.RicochetRange           = ricochetRange;
            this.MustBeUsedByWeapon      = mustBeUsedByWeapon;
            this.Cooldown                = cooldown;
        }

        public void LaunchProjectiles()
        {
        }

        public void OnSpellAmmoLoaded()
        {
        }

        public void OnSpellCast()
        {
        }

        public void OnSpellChanneling()
        {
        }

        public void OnSpellDashing(IDashMetadata dashMetadata)
        {
        }

        public void OnSpellPostCast()
        {
        }

        public void OnSpellPostChanneling()
        {
        }

        public void OnSpellPreCast()
        {
        }

        public void OnSpellPreChannel()
        {
        }

        public void OnSpellProjectileCollideHit(ICollisionDetector detector, Collision other, ISpellProjectile spellProjectile)
        {
        }

        public void OnSpellProjectileReachedDestination(bool isInterrupted, ISpellProjectile projectile)
        {
        }

        public async void OnSpellProjectileTriggerHit(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
            // Any remaining cooldown drops the hit before the other checks run.
            if(currentCooldown > 0)
            {
                return;
            }

            bool isHitWithSpellFromWeapon = MustBeUsedByWeapon && Spell.Equipment != null && Spell.UseNormalAttackDamageLogic;
            // Without the weapon requirement, every cast of the spell may ricochet.
            if (MustBeUsedByWeapon)
            {
                if (!isHitWithSpellFromWeapon)
                    return;
            }

            if (!projectile.IsAlive())
                return;

            var victim = hitObject.ColliderCallback.GetGameObject() as IAttackableUnit;
            if (victim == null)
                return;

            // A unit already struck by this projectile cannot start another bounce.
            if (projectile.CollidedObjects.Contains(victim))
                return;

            if (!Spell.ValidateTarget(victim))
                return;

            // The cooldown starts here, after the target checks. It stays running even if the
            // bounce-count check or the target search below ends without a bounce.
            currentCooldown = Cooldown;

            var collidedObjects = new List<IGameObject>(projectile.CollidedObjects);
            collidedObjects.Add(victim);

            // For example, with three multipliers, RicochetTime 0, 1 and 2 bounce, and 3 stops
            // because 3 + 1 > 3.
            if (projectile.RicochetTime + 1 > RicochetDamages.Length)
            {
                return;
            }

            var projectileData = ContentManager.Instance.GetProjectileData(Spell.SpellData.ProjectileDataID);

            // The search centres on the victim and receives the victim plus every earlier struck
            // unit.
            var target = Spell.FindNearestTarget(victim.Position, RicochetRange, false, Spell.SpellData.TargetFilterFlags, collidedObjects);
            if (target == null)
            {
                return;
            }

            // For example, total damage 80 with RicochetDamages {0.5, 0.25} gives 40 on the first
            // bounce and 20 on the second.
            var damage = Spell.GetSpellTotalDamage() * RicochetDamages[projectile.RicochetTime];

            // The new projectile starts at the victim and follows target. Passing RicochetTime + 1
            // advances the bounce count read at its next hit.
            var newProjectile = await Spell.CreateProjectileAsync(projectileData,
                                                  SpellProjectileFlyType.FollowTarget,
                                                  victim.Position,
                                                  new CastInfo()
                                                  {
                                                      From               = Spell.Owner,
                                                      Target             = target,
                                                      TargetPosition     = target.Position,
                                                      CastDirection      = target.Position - victim.Position,
                                                      AffectBuffs        = projectile.CastInfo.AffectBuffs,
                                                      Damage             = damage,
                                                      DontApplyElectroEffect = DontApplyElectroEffect
                                                  },
                                                  projectile.RicochetTime + 1);

            newProjectile.LifeTime = -1;
            // Copying the collided list carries the struck units forward, so the next hit's repeat
            // check and target search skip them.
            newProjectile.CollidedObjects.AddRange(collidedObjects);
        }

        public void OnSpellReloadDone()
        {
        }

        public void OnSpellReloading()
        {
        }

        public void OnSpellStartDashing(IDashMetadata dashMetadata)
        {
        }

        public void OnSpellStopDashing(IDashMetadata dashMetadata)
        {
        }

        public void OnUpdate(float deltaTime)
        {
            // Clamped at zero so the value never goes negative. For example, a Cooldown of 0.5 at
            // frames of about 1/60 s reopens bounces after roughly 30 updates.
            currentCooldown = Mathf.Max(0, currentCooldown - deltaTime);
        }
        
        public void OnSpellProjectileCollideHitStay(ICollisionDetector hitObject, Collision other, ISpellProjectile projectile)
        {
        }

        public void OnSpellProjectileTriggerHitStay(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
        }

        public void OnSpellProjectileCollideHitExit(ICollisionDetector hitObject, Collision other, ISpellProjectile projectile)
        {
        }

        public void OnSpellProjectileTriggerHitExit(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
        }

        public void OnSpellProjectileMove(ISpellProjectile projectile)
        {
        }
    }
}
