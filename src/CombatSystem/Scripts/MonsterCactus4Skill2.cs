/*
 * Fires a stream of projectiles while the spell channels and removes any that are still alive when
 * the level ends. Active registers one handler for both the level-cleared and all-monsters-died
 * events, and Disable removes it, so the two calls must stay paired. StartChannel resets the
 * projectile list and the emission timer. Each channel frame, OnSpellChanneling advances the timer
 * and, once a full delay has passed, calls CreateProjectileAsync and records the result. The
 * recorded list is what the level-end handler walks to kill leftover projectiles.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using Helper;
using Newtonsoft.Json;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class MonsterCactus4Skill2 : Spell
    {
        /// <summary>
        /// Seconds accumulated toward the next emission; capped at SpellData.DelayPerEmission and
        /// reset to 0 on each emission and at channel start.
        /// </summary>
        private float         createProjectileTiming;
        /// <summary>
        /// Projectiles created during the current channel; emptied only by StartChannel.
        /// </summary>
        private List<ISpellProjectile> projectiles = new();

        public MonsterCactus4Skill2(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner,
            data, equipment)
        {
        }

        public override void Active()
        {
            base.Active();
            APIEventManager.Dispatcher.RegisterListener(EventID.GameLevelCleared, OnGameLevelClear);
            APIEventManager.Dispatcher.RegisterListener(EventID.AllMonsterDied, OnGameLevelClear);
        }

        public override void Disable()
        {
            base.Disable();
            APIEventManager.Dispatcher.RemoveListener(EventID.GameLevelCleared, OnGameLevelClear);
            APIEventManager.Dispatcher.RemoveListener(EventID.AllMonsterDied, OnGameLevelClear);
        }

        private void OnGameLevelClear(object obj)
        {
            ClearProjectiles();
        }

        private void ClearProjectiles()
        {
            // Entries are not removed here, so the IsAlive check is what stops a projectile
            // already killed by an earlier call from being killed and removed again.
            foreach (var projectile in projectiles)
            {
                if (projectile.IsAlive())
                {
                    projectile.SetDie();
                    GameSpawnManager.Instance.RemoveObject(projectile, false);
                }
            }
        }

        protected override void StartChannel()
        {
            base.StartChannel();
            projectiles.Clear();
            createProjectileTiming = 0;
        }

        public override async void OnSpellChanneling(
        )
        {
            // The timer is capped at the delay, so frame time beyond the threshold is dropped;
            // with a delay of 0.5 and frames of 0.2 the timer reads 0.2, 0.4, then 0.5 (not 0.6),
            // emits, and restarts from 0.
            createProjectileTiming = Mathf.Min(createProjectileTiming + Time.deltaTime, SpellData.DelayPerEmission);
            if (createProjectileTiming < SpellData.DelayPerEmission)
                return;

            // The timer is reset before the await, so later frames keep counting toward the next
            // emission while this projectile is still being created.
            createProjectileTiming = 0;
            var projectile = await CreateProjectileAsync(projectileData);
            // A null result is neither tracked nor given VFX.
            if (projectile != null)
            {
                projectiles.Add(projectile);
                ApplyVfxForProjectile(projectile, ProjectileVfxIds.ToArray());
            }
        }

        /// <summary>
        /// Empty override, so the base range-indicator update does not run for this spell.
        /// </summary>
        protected override void UpdateRangeIndicator(float deltaTime)
        {
        }

        public override async Task<ISpellProjectile> CreateProjectileAsync(IProjectileData data, float recoil = 0,
            int ricochetTime = 0
        )
        {
            // Rotating Vector3.up about the up axis leaves it unchanged, so the start direction
            // points straight up whatever the recoil.
            var startDirection = Quaternion.AngleAxis(recoil, Vector3.up) * Vector3.up;
            var offsetPosition = GetProjectileOffsetPosition(startDirection,
                ArrayDataHelper.GetVector3(SpellData.ProjectileStartPositionOffset), SpellData.OffsetByCastDirect);
            var initPosition = Owner.Position + offsetPosition;

            var speedBonus = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_speed).Total;
            var lifetimeBonus = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_lifetime).Total;

            // Bullet speed and lifetime stat bonuses are added to the projectile data's own
            // values; data speed 10 with a +2 bonus gives 12.
            var createProjectileData = new CreateProjectileData
            {
                Data     = data,
                LifeTime = data.LifeTime + lifetimeBonus,
                Speed    = data.Speed    + speedBonus,
                TurnRate = data.TurnRate
            };
            var projectile = await GameSpawnManager.Instance.CreateSpellProjectile(createProjectileData, initPosition.x,
                initPosition.y, initPosition.z);

            // The projectile takes its cast info, target and target position from the spell's
            // current castInfo, with the spell recorded as its origin.
            projectile.CastInfo           = castInfo;
            projectile.StartDirection     = startDirection;
            projectile.Target             = castInfo.Target;
            projectile.TargetPosition     = castInfo.TargetPosition;
            projectile.StartPosition      = initPosition;
            projectile.OriginSpell        = this;
            projectile.RicochetTime       = ricochetTime;
            projectile.AllowHitSameTarget = data.AllowHitSameTarget;
            projectile.AllowBounce        = data.CanBounce;
            projectile.AllowPierceWall    = data.CanPierceWall;
            projectile.LoadProjectileScript(data.ProjectileScript, data.FlyType);
            // Launch VFX and SFX play at the spawn position only when the spell data configures
            // them.
            if (SpellHelper.HasLaunchVfxIds(this))
            {
                PlayVfxs(LaunchProjectileVfxIds, initPosition, Quaternion.identity, Owner, projectile, castInfo.Target);
            }

            if (SpellHelper.HasLaunchSfxId(SpellData))
            {
                PlaySfx(SpellData.LaunchProjectileSfxID, initPosition);
            }

            return projectile;
        }
    }
}
