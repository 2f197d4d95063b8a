/*
 * Fires rings of projectiles outward from the owner at set points in its channel.
 * LoadAdditionalData reads the angle step and a list of firing times. OnSpellPreChannel rewinds to
 * the first time. OnSpellChanneling fires one ring whenever channel time reaches the next time.
 * Each ring spawns a projectile every angle step from 0 up to but not including 360 degrees.
 * CreateProjectileAsync builds each projectile at the owner's position, aimed by its angle.
 */
using System;
using System.Threading.Tasks;
using CombatSystem.Content;
using Cysharp.Threading.Tasks;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class CackingSpikeSpell : Spell
    {
        /// <summary>
        /// Channel times in seconds at which each ring fires, in the order they are used; read from
        /// millisecond values.
        /// </summary>
        float[] cackingSpillTimes;
        int currentSpillIndex;
        float nextSpillTime;
        int anglePerSpill;
        public CackingSpikeSpell(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }
        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            anglePerSpill = Convert.ToInt32(GameHelper.GetDataValueByName("angle_per_bullet_ray", data.AdditionalDatas));
            cackingSpillTimes = new float[Convert.ToInt32(GameHelper.GetDataValueByName("spill_bullet_turn_count", data.AdditionalDatas))];
            for (int i = 0; i < cackingSpillTimes.Length; i++)
            {
                // Keys are numbered from 0, so a turn count of 3 reads spill_bullet_time_0 through
                // spill_bullet_time_2.
                cackingSpillTimes[i] = Convert.ToInt32(GameHelper.GetDataValueByName(string.Format("spill_bullet_time_{0}", i), data.AdditionalDatas)) / 1000f;
            }
        }
        public override void OnSpellPreChannel()
        {
            currentSpillIndex = 0;
            // Reads index 0, so the turn count must be at least one.
            nextSpillTime = cackingSpillTimes[currentSpillIndex];
        }
        public override void OnSpellChanneling()
        {
            if (currentSpillIndex >= cackingSpillTimes.Length) return;
            // True once CurrentChannelTime has reached nextSpillTime. With times 0.5 and 1.0, a
            // call at 0.6 fires ring 0 and moves the target to 1.0. At most one ring fires per
            // call, so overdue times fire on the following calls.
            if (Mathf.Min(CurrentChannelTime, nextSpillTime) == nextSpillTime)
            {
                LaunchProjectiles();
                currentSpillIndex++;
                if (currentSpillIndex < cackingSpillTimes.Length)
                {
                    nextSpillTime = cackingSpillTimes[currentSpillIndex];
                }
            }
        }

        /// <summary>
        /// async void, so the channel update does not wait for a ring to finish; with an emission
        /// delay, rings can still be spawning when the next one starts.
        /// </summary>
        public async override void LaunchProjectiles()
        {
            foreach (var script in SpellScripts)
            {
                script.LaunchProjectiles();
            }
            if (projectileData == null) return;
            TimeSpan delayTimeSpan = TimeSpan.FromSeconds(GetLaunchProjectileDelayEmission());
            float angle = 0;
            // With anglePerSpill 45 this spawns 8 projectiles at 0, 45 … 315 degrees.
            while (angle < 360)
            {
                var spellProjectile = await CreateProjectileAsync(projectileData, angle);
                if (spellProjectile != null)
                {
                    ApplyVfxForProjectile(spellProjectile, ProjectileVfxIds.ToArray());
                    // The delay applies only after a projectile was actually created; a failed
                    // spawn moves straight on to the next angle.
                    if (delayTimeSpan.TotalMilliseconds > 0)
                    {
                        await UniTask.Delay(delayTimeSpan);
                    }
                }
                angle += anglePerSpill;
            }
        }

    public async override Task<ISpellProjectile> CreateProjectileAsync(IProjectileData data, float recoil = 0, int ricochetTime = 0)
        {
            Vector3 initProjectilePosition = this.Owner.Position;

            float recoilBase = recoil;
            var bulletSpeedStat = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_speed);
            var bulletSpeed = bulletSpeedStat.Total;
            var bulletLifeTimeStat = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_lifetime);
            var bulletLifeTime = bulletLifeTimeStat.Total;
            // Final speed and lifetime add the owner's bullet_speed and bullet_lifetime stat
            // totals to the projectile data's own values.
            var spellProjectile = await GameSpawnManager.Instance.CreateSpellProjectile(new CreateProjectileData
            {
                Data = data,
                LifeTime = data.LifeTime + bulletLifeTime,
                Speed = data.Speed + bulletSpeed,
                TurnRate = data.TurnRate,
            }, initProjectilePosition.x, initProjectilePosition.y, initProjectilePosition.z, recoilBase);

            spellProjectile.CastInfo = this.castInfo;
            // Rotates world forward by recoil degrees about the up axis, so 0 faces +Z and 90
            // faces +X; the ring angle, not the owner's facing, sets the direction.
            spellProjectile.StartDirection = Quaternion.AngleAxis(recoil, Vector3.up) * Vector3.forward;
            spellProjectile.Target = this.castInfo.Target;
            spellProjectile.TargetPosition = this.castInfo.TargetPosition;
            spellProjectile.StartPosition = initProjectilePosition;
            spellProjectile.OriginSpell = this;

            spellProjectile.AllowHitSameTarget = data.AllowHitSameTarget;
            spellProjectile.AllowBounce = data.CanBounce;
            spellProjectile.AllowPierceWall = data.CanPierceWall;
            // Called after the hit, bounce and wall flags are set.
            spellProjectile.LoadProjectileScript(data.ProjectileScript, data.FlyType);

            if (this.HasLaunchVfxIds())
            {
                this.PlayVfxs(this.SpellData.LaunchProjectileVfxIDs, initProjectilePosition, Quaternion.identity,
                    this.Owner, spellProjectile, castInfo.Target);
            }
            if (Helper.SpellHelper.HasLaunchSfxId(SpellData))
            {
                this.PlaySfx(SpellData.LaunchProjectileSfxID, initProjectilePosition);
            }
            return spellProjectile;
        }
    }
}
