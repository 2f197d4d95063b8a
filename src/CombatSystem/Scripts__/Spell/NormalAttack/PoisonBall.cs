/*
 * Spawns a ring of evenly spaced projectiles around the owner on every ready tick, and lets
 * upgrades switch the orb, the hit effect, the projectile data and the on-hit debuff.
 * LoadAdditionalData reads the level 2 and level 3 ids once. TakeUpgrade then uses them to rebuild
 * the orbiting ball, the hit VFX list and the projectile data. LaunchProjectiles reads the
 * resulting projectileData and the bonus count, and sends each shot through CreateProjectileAsync.
 */
using System;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CombatSystem.Scripts.Content.SkillContents;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class PoisonBall : BaseElementalSkill
    {
        /// <summary>
        /// Extra projectiles added on top of the base count in GetProjectilesPerLaunch; stays 0
        /// until TakeUpgrade sets it.
        /// </summary>
        private int bonusProjectilePerLaunch;
        /// <summary>
        /// Recomputed on every launch from the current projectile count, so it always matches the
        /// ring size.
        /// </summary>
        private float anglePerShoot;
        /// <summary>
        /// Orb data for levels 2 and 3, resolved once in LoadAdditionalData and picked by
        /// UpLevelBall.
        /// </summary>
        private IProjectileData aoeBallOrbLevel2;
        private IProjectileData aoeBallOrbLevel3;
        private int idHitVfxLevel2;
        private int idHitVfxLevel3;
        /// <summary>
        /// Raw projectile ids, looked up again on each upgrade by UpdateProjectileData.
        /// </summary>
        private int idProjectileLevel2;
        private int idProjectileLevel3;
        /// <summary>
        /// Starts at 1, and only levels 2 and 3 change anything in the upgrade helpers.
        /// </summary>
        private int upgradeLevel = 1;

        public PoisonBall(IAttackableUnit owner, ISpellData data, IEquipment equipment = null)
            : base(owner, data, equipment)
        {
        }

        /// <summary>
        /// Reads named entries from AdditionalDatas as integers; the orb ids are resolved to
        /// projectile data here, while the projectile ids are kept raw for later lookup.
        /// </summary>
        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            var projectileLv2 = Convert.ToInt32(GameHelper.GetDataValueByName("ball_obs_lv_2", data.AdditionalDatas));
            var projectileLv3 = Convert.ToInt32(GameHelper.GetDataValueByName("ball_obs_lv_3", data.AdditionalDatas));
            idHitVfxLevel2 = Convert.ToInt32(GameHelper.GetDataValueByName("projectile_hit_vfx_id_lv_2", data.AdditionalDatas));
            idHitVfxLevel3 = Convert.ToInt32(GameHelper.GetDataValueByName("projectile_hit_vfx_id_lv_3", data.AdditionalDatas));
            idProjectileLevel2 = Convert.ToInt32(GameHelper.GetDataValueByName("projectile_lv_2", data.AdditionalDatas));
            idProjectileLevel3 = Convert.ToInt32(GameHelper.GetDataValueByName("projectile_lv_3", data.AdditionalDatas));

            aoeBallOrbLevel2 = ContentManager.Instance.GetProjectileData(projectileLv2);
            aoeBallOrbLevel3 = ContentManager.Instance.GetProjectileData(projectileLv3);
        }

        /// <summary>
        /// Expects values as [bonus projectile count, upgrade level, debuff id or -1], each
        /// converted with Convert.ToInt32.
        /// </summary>
        public override void TakeUpgrade(object[] values)
        {
            bonusProjectilePerLaunch = Convert.ToInt32(values[0]);
            upgradeLevel = Convert.ToInt32(values[1]);
            var debuffId = Convert.ToInt32(values[2]);

            // Strips the spell's configured hit buffs so the upgrade debuff replaces them; an id
            // added by an earlier upgrade is not removed by this loop.
            foreach (var buff in this.SpellData.HitBuffIds)
            {
                this.HitBuffIds.Remove(buff);
            }

            // A debuff id of -1 means the upgrade adds no debuff.
            if (debuffId != -1)
            {
                this.HitBuffIds.Add(debuffId);
            }

            UpLevelBall(upgradeLevel);
            UpdateImpactVfx(upgradeLevel);
            UpdateProjectileData(upgradeLevel);
        }

        /// <summary>
        /// Runs as async void, so TakeUpgrade continues before the new ball exists; any existing
        /// ball is removed first so the old and new orbs never both stay.
        /// </summary>
        private async void UpLevelBall(int level)
        {
            if (ball != null)
            {
                GameSpawnManager.Instance.RemoveObject(ball);
                ball = null;
            }

            IProjectileData projectileData = null;

            // Any level other than 2 or 3 leaves projectileData null.
            switch (level)
            {
                case 2:
                    projectileData = aoeBallOrbLevel2;
                    break;
                case 3:
                    projectileData = aoeBallOrbLevel3;
                    break;
            }

            if (ballData == null)
            {
                return;
            }

            // The new ball starts on the owner and is flagged for manual pool release, matching
            // the RemoveObject call at the top of this method on the next upgrade.
            ball = await CreateBallAsync(projectileData);
            ball.Position = this.Owner.Position;
            ball.ManualPoolRelease = true;
        }

        /// <summary>
        /// For level 2 or 3 the whole hit VFX list is replaced by that single id; other levels
        /// leave the current list untouched.
        /// </summary>
        private void UpdateImpactVfx(int level)
        {
            var listHitVfxId = new List<int>();
            switch (level)
            {
                case 2:
                    listHitVfxId.Add(idHitVfxLevel2);
                    break;
                case 3:
                    listHitVfxId.Add(idHitVfxLevel3);
                    break;
            }

            if (listHitVfxId.Count > 0)
            {
                ProjectileHitVfxIds = listHitVfxId;
            }
        }

        /// <summary>
        /// Looks the data up at upgrade time; a null result keeps the previous projectileData
        /// rather than clearing it.
        /// </summary>
        private void UpdateProjectileData(int level)
        {
            IProjectileData projectileData = null;
            switch (level)
            {
                case 2:
                    projectileData = ContentManager.Instance.GetProjectileData(idProjectileLevel2);
                    break;
                case 3:
                    projectileData = ContentManager.Instance.GetProjectileData(idProjectileLevel3);
                    break;
            }

            if (projectileData != null)
            {
                this.projectileData = projectileData;
            }
        }

        /// <summary>
        /// Fires every ready update while the spell is enabled and the game state is Running, with
        /// no target and a zero position.
        /// </summary>
        protected override void ReadyUpdate(float deltaTime)
        {
            if (!Enabled)
            {
                return;
            }

            if (GameController.Instance.GameControllerStates.CurrentStates != GameStates.Running)
            {
                return;
            }

            Execute(null, Vector3.zero);
        }

        /// <summary>
        /// Attached spell scripts launch first; the ring below is skipped when no projectile data
        /// is set.
        /// </summary>
        public override async void LaunchProjectiles()
        {
            foreach (var spellScript in SpellScripts)
            {
                spellScript.LaunchProjectiles();
            }

            if (projectileData == null)
            {
                return;
            }

            var delayTimeSpan = TimeSpan.FromSeconds(GetLaunchProjectileDelayEmission());
            var projectilePerLaunch = GetProjectilesPerLaunch();
            // Example: 4 projectiles give 90 degrees, so shots go out at 0, 90, 180 and 270.
            anglePerShoot = 360f / projectilePerLaunch; //SHOOT AT CYCLE
            for (var i = 0; i < projectilePerLaunch; i++)
            {
                // The ring angle is passed as the recoil argument, and ricochet is always 0 here.
                var projectile = await CreateProjectileAsync(projectileData, i * anglePerShoot, 0);
                if (projectile != null)
                {
                    ApplyVfxForProjectile(projectile, ProjectileVfxIds.ToArray());

                    // The emission delay is awaited only after a projectile was actually created,
                    // so failed creations do not add waiting time.
                    if (delayTimeSpan.TotalMilliseconds > 0)
                    {
                        await UniTask.Delay(delayTimeSpan);
                    }
                }
            }
        }

        /// <summary>
        /// Example: a base count of 3 plus a bonus of 2 gives 5 shots, 72 degrees apart.
        /// </summary>
        protected override int GetProjectilesPerLaunch()
        {
            return base.GetProjectilesPerLaunch() + bonusProjectilePerLaunch;
        }

        /// <summary>
        /// Spawns at the actor position, with the owner's bullet_speed and bullet_lifetime stat
        /// totals added to the data's speed and lifetime; ricochetTime is not used here.
        /// </summary>
        public override async Task<ISpellProjectile> CreateProjectileAsync(IProjectileData data, float recoil = 0,
            int ricochetTime = 0)
        {
            var initProjectilePosition = GetActorPosition();
            var recoilAngle = recoil;
            var additionSpeed = Owner.Stats
                .GetAdditionalStat(AdditionalStatDefinitions.bullet_speed)
                .Total;
            var additionLifeTime = Owner.Stats
                .GetAdditionalStat(AdditionalStatDefinitions.bullet_lifetime)
                .Total;

            var spellProjectile = await GameSpawnManager.Instance.CreateSpellProjectile(
                new CreateProjectileData
                {
                    Data = data,
                    LifeTime = data.LifeTime + additionLifeTime,
                    Speed = data.Speed + additionSpeed,
                    TurnRate = data.TurnRate
                },
                initProjectilePosition.x,
                initProjectilePosition.y,
                initProjectilePosition.z,
                recoilAngle);

            spellProjectile.CastInfo = castInfo;
            // Direction is world forward rotated by the recoil angle about the up axis, so the
            // ring ignores the owner's facing and the cast direction.
            spellProjectile.StartDirection =
                Quaternion.AngleAxis(recoil, Vector3.up) * Vector3.forward;
            spellProjectile.Target = castInfo.Target;
            spellProjectile.TargetPosition = castInfo.TargetPosition;
            spellProjectile.StartPosition = initProjectilePosition;
            spellProjectile.OriginSpell = this;
            spellProjectile.AllowHitSameTarget = data.AllowHitSameTarget;
            spellProjectile.AllowBounce = data.CanBounce;
            spellProjectile.AllowPierceWall = data.CanPierceWall;
            spellProjectile.LoadProjectileScript(data.ProjectileScript, data.FlyType);

            // Launch VFX and SFX play at the spawn point only when the spell has them configured.
            if (SpellHelper.HasLaunchVfxIds(this))
            {
                PlayVfxs(SpellData.LaunchProjectileVfxIDs, initProjectilePosition, Quaternion.identity,
                    Owner,
                    spellProjectile, castInfo.Target);
            }

            if (SpellHelper.HasLaunchSfxId(SpellData))
            {
                PlaySfx(SpellData.LaunchProjectileSfxID, initProjectilePosition);
            }

            return spellProjectile;
        }
    }
}
