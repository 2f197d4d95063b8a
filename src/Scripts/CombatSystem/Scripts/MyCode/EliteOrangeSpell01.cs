/*
 * Fires a main projectile that then bounces forward along the cast direction up to two more times.
 * Each time a projectile lands without being interrupted, the landing point is saved with its
 * height set to zero. A fresh batch of a fixed extra projectile type is then spawned from there.
 * The bounce counter is reset by each new launch and indexes the bounce effect list and the range
 * indicator config. The area radius shrinks as the counter rises.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using Cysharp.Threading.Tasks;
using GAME;
using UnityEngine;
namespace CombatSystem.Scripts
{
    public class EliteOrangeSpell01 : Spell
    {
        /// <summary>
        /// Bounce length in world units, read from the "distance_bounce" value divided by 1000, so
        /// 2500 becomes 2.5.
        /// </summary>
        private float distance;
        /// <summary>
        /// Number of bounces spawned since the last LaunchProjectiles call; it caps the chain and
        /// scales the area radius.
        /// </summary>
        private int timeBound;
        private Vector3 lastPos;
        private IProjectileData extraProjectileData;
        private float originRadius;
        /// <summary>
        /// Area effect ids for the bounces, indexed by the bounce count, so its two entries match
        /// the two bounces allowed.
        /// </summary>
        private int[] extraVfxIds = new []{116,117};
        private int idExtraProjectile = 52;

        public EliteOrangeSpell01(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner,
            data, equipment)
        {
        }
        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            extraProjectileData = ContentManager.Instance.GetProjectileData(idExtraProjectile);
            distance = Convert.ToInt32(GameHelper.GetDataValueByName("distance_bounce", data.AdditionalDatas)) / 1000f;
        }
        public override void LaunchProjectiles()
        {
            // Reassigns the spell's own projectile data before the base launch, so the main shot
            // does not use the extra projectile type.
            projectileData = ContentManager.Instance.GetProjectileData(SpellData.ProjectileDataID);
            base.LaunchProjectiles();
            timeBound = 0;
            // Restores the configured area effects, or an empty list when none are set, because
            // each bounce replaces AoeVfxIds with a single entry.
            AoeVfxIds = SpellData.AoeVfxIDs?.ToList() ?? new List<int>();
            // Caches the unscaled radius so GetSpellAoeCircleRadius can shrink it per bounce
            // without compounding.
            originRadius = SpellData.AoeCircleRadius;
        }

        public override void OnSpellProjectileReachedDestination(bool isInterrupted, ISpellProjectile projectile)
        {
            base.OnSpellProjectileReachedDestination(isInterrupted, projectile);
            if (isInterrupted) return;
            
            // Zeroing y keeps every bounce on the ground plane, whatever height the previous
            // projectile ended at.
            lastPos = projectile.TargetPosition;
            lastPos.y = 0;
            // The counter runs 0 then 1, so at most two bounces follow each launch before
            // LaunchProjectiles resets it.
            if (timeBound < 2)
            {
                // LaunchExtraProjectile is async void and is not awaited, so the increment below
                // runs once it reaches its first real await.
                LaunchExtraProjectile();
                timeBound++;
            }
        }
        
        private async void LaunchExtraProjectile()
        {
            foreach (var script in SpellScripts)
            {
                script.LaunchProjectiles();
            }

            if (extraProjectileData == null) return;
            var projectilePerLaunch = GetProjectilesPerLaunch();
            var delayTimeSpan = TimeSpan.FromSeconds(GetLaunchProjectileDelayEmission());

            IsProjectileMiss = true;
            // Takes a copy of the bounce index so the effect chosen for this batch stays the same
            // across the awaits in the loop.
            var bound = timeBound;
            for (var i = 0; i < projectilePerLaunch; i++)
            {
                var projectile = await CreateExtraProjectile(extraProjectileData);
                AoeVfxIds = new List<int>() { extraVfxIds[bound] };
                // Applies effects right after spawn, so AoeVfxIds has already been replaced with
                // this bounce's effect.
                ApplyVfxForProjectile(projectile, ProjectileVfxIds.ToArray());
                if (delayTimeSpan.TotalMilliseconds > 0)
                    await UniTask.Delay(delayTimeSpan);
            }
        }
        
        
        private async Task<ISpellProjectile> CreateExtraProjectile(IProjectileData data)
        {
            // Uses the owner's current facing for the spawn rotation, while movement follows the
            // original cast direction.
            var originCastYaw = Owner.Rotation.eulerAngles.y;
            var startDirection = castInfo.CastDirection.normalized;
            var initPosition = lastPos;
            // The target lies one bounce length further along the cast direction; for example,
            // landing at (4,0,0) with direction (0,0,1) and distance 2.5 gives (4,0,2.5).
            var targetPosition = lastPos + (startDirection * distance);
            // Indicator configs are offset by one from the bounce count, so that list needs at
            // least three entries.
            var evt = new TriggerSpellIndicatorEventData(SpellData.RangeIndicatorConfig[timeBound + 1], castInfo, SpellData, Owner);
            evt.SetForPosition(targetPosition);
            APIEventManager.Dispatcher.PostEvent(EventID.TriggerShowSpellIndicator, evt);
            // Owner stat bonuses are added to the data's base speed and lifetime, so buffs affect
            // bounce projectiles as well.
            var bulletSpeedAddition = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_speed);
            var bulletLifeTimeAddition = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_lifetime);
            var createProjectileData = new CreateProjectileData
            {
                Data = data,
                LifeTime = data.LifeTime + bulletLifeTimeAddition.Total,
                Speed = data.Speed + bulletSpeedAddition.Total,
                TurnRate = data.TurnRate
            };
            var spellProjectile = await GameSpawnManager.Instance.CreateSpellProjectile(createProjectileData, initPosition.x,
                initPosition.y, initPosition.z, originCastYaw);
            spellProjectile.CastInfo = castInfo;
            spellProjectile.StartDirection = startDirection;
            spellProjectile.Target = castInfo.Target;
            spellProjectile.TargetPosition = targetPosition;
            spellProjectile.StartPosition = initPosition;
            spellProjectile.OriginSpell = this;
            spellProjectile.RicochetTime = 0;
            spellProjectile.AllowHitSameTarget = data.AllowHitSameTarget;
            spellProjectile.AllowBounce = data.CanBounce;
            spellProjectile.AllowPierceWall = data.CanPierceWall;
            spellProjectile.LoadProjectileScript(data.ProjectileScript, data.FlyType);

            if (SpellHelper.HasLaunchVfxIds(this))
                PlayVfxs(LaunchProjectileVfxIds, initPosition, Quaternion.identity, Owner, spellProjectile, castInfo.Target);

            if (SpellHelper.HasLaunchSfxId(SpellData))
                PlaySfx(SpellData.LaunchProjectileSfxID, initPosition, null);

            return spellProjectile;
        }

        protected override float GetSpellAoeCircleRadius()
        {
            // Each bounce removes 10% of the cached radius: with a radius of 3, the result is 3,
            // then 2.7, then 2.4.
            return originRadius * (1 - timeBound * 0.1f);
        }
    }
}
