/*
 * Fires projectiles along the cast direction and carries an electro chain script that shocks extra
 * targets. The electro script is added to the spell on Active and removed on Disable. While
 * active, a character-death listener moves the cast target to the nearest enemy when the current
 * target dies. Upgrades come through TakeUpgrade. Level 2 raises the projectile count and can
 * override the emission delay. Level 3 adds flat and percent damage to both the projectile and the
 * shock, and each level also swaps the hit VFX, orb and projectile data.
 */
using System;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Threading.Tasks;
using CombatSystem.Scripts.Content.SkillContents;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class ShockBall : BaseElementalSkill
    {
        /// <summary>
        /// Built once in the constructor and shared across Active/Disable cycles, so the same
        /// instance is added and removed.
        /// </summary>
        private ElectroSpellScript electroScript;
        /// <summary>
        /// Electro values are stored after the divide by 1000 in LoadAdditionalData.
        /// </summary>
        private float electroDamagePercent;
        private float electroDamageFlat;
        private int electroShockTargets;
        private float electroShockRange;
        private float electroDelay;
        private int electroVfxID;
        private int electroConnectVfxID;

        /// <summary>
        /// Set only by a level 2 upgrade and added in GetProjectilesPerLaunch.
        /// </summary>
        private int projectilePerLaunchBonus;
        /// <summary>
        /// Null means the base emission delay is used; a level 2 upgrade sets it.
        /// </summary>
        private float? overrideProjectileDelayEmission;

        /// <summary>
        /// Set only by a level 3 upgrade and used in GetSpellTotalDamage.
        /// </summary>
        private float flatBonusDamage = 0;
        private float percentBonusDamage = 0;

        /// <summary>
        /// Added on top of the base electro values whenever TakeUpgrade pushes damage to the
        /// electro script.
        /// </summary>
        private float flatBonusElectroDamage = 0;
        private float percentBonusElectroDamage = 0;

        private IProjectileData shockBallLevel2;
        private IProjectileData shockBallLevel3;

        private int shockBallProjectileLevel2Id;
        private int shockBallProjectileLevel3Id;

        private int projectileHitVfxLevel2Id;
        private int projectileHitVfxLevel3Id;

        /// <summary>
        /// Starts at 1; levels 2 and 3 each select their own branch in every upgrade helper.
        /// </summary>
        private int levelUpgrade = 1;

        public ShockBall(IAttackableUnit owner, ISpellData data, IEquipment equipment = null)
            : base(owner, data, equipment)
        {
            // The electro script receives the values these fields hold at this point.
            electroScript = new ElectroSpellScript(this, electroShockTargets, electroDamagePercent, electroDamageFlat,
                electroShockRange, electroDelay, electroVfxID, electroConnectVfxID);
        }

        /// <summary>
        /// The Contains check keeps repeated activation from adding the electro script twice.
        /// </summary>
        public override void Active()
        {
            base.Active();
            APIEventManager.Dispatcher.RegisterListener(EventID.CharacterDie, OnCharacterDie);

            if (!SpellScripts.Contains(electroScript))
            {
                AddScript(electroScript);
            }
        }

        /// <summary>
        /// Mirrors Active by removing both the death listener and the electro script.
        /// </summary>
        public override void Disable()
        {
            base.Disable();
            APIEventManager.Dispatcher.RemoveListener(EventID.CharacterDie, OnCharacterDie);
            RemoveScript(electroScript);
        }

        /// <summary>
        /// The event payload is cast to ICharacterDieParameter before the Enabled check.
        /// </summary>
        private void OnCharacterDie(object e)
        {
            var data = (ICharacterDieParameter)e;
            if (!Enabled)
            {
                return;
            }

            // Only a death of the current target matters: its position is kept as TargetPosition,
            // and a new nearest target is searched within CastRange from the actor, which may find
            // none.
            if (castInfo != null && castInfo.Target == data.Victim)
            {
                castInfo.TargetPosition = data.Victim.Position;
                castInfo.Target = FindNearestTarget(GetActorPosition(), SpellData.CastRange,
                    SpellData.UseRaycastFindTarget, SpellData.TargetFilterFlags);
            }
        }

        /// <summary>
        /// values[0] is the level; level 2 reads [count bonus, delay] and level 3 reads [flat,
        /// percent, electro flat, electro percent].
        /// </summary>
        public override void TakeUpgrade(object[] values)
        {
            levelUpgrade = Convert.ToInt32(values[0]);
            switch (levelUpgrade)
            {
                case 2:
                    projectilePerLaunchBonus = Convert.ToInt32(values[1]);
                    // A (float) cast unboxes, so the boxed value must be exactly a float or the
                    // cast throws InvalidCastException.
                    overrideProjectileDelayEmission = (float)values[2];
                    break;
                case 3:
                    flatBonusDamage = (float)values[1];
                    percentBonusDamage = (float)values[2];

                    flatBonusElectroDamage = (float)values[3];
                    percentBonusElectroDamage = (float)values[4];
                    break;
            }

            // Shock damage is always rebuilt as the base value plus the bonus, so it is unchanged
            // until level 3; example: base flat 5 plus bonus 3 gives 8.
            electroScript.SetShockDamageFlat(electroDamageFlat + flatBonusElectroDamage);
            electroScript.SetShockDamagePercent(electroDamagePercent + percentBonusElectroDamage);

            UpgradeVfx(levelUpgrade);
            UpLevelBall(levelUpgrade);
            UpgradeProjectile(levelUpgrade);
        }

        /// <summary>
        /// The configured hit VFX ids are removed before the level id is added.
        /// </summary>
        private void UpgradeVfx(int level)
        {
            switch (level)
            {
                case 2:

                    foreach (var idVfx in this.SpellData.ProjectileHitVfxIDs)
                    {
                        this.ProjectileHitVfxIds.Remove(idVfx);
                    }

                    ProjectileHitVfxIds.Add(projectileHitVfxLevel2Id);
                    break;
                case 3:

                    foreach (var idVfx in this.SpellData.ProjectileHitVfxIDs)
                    {
                        this.ProjectileHitVfxIds.Remove(idVfx);
                    }

                    // Dropping the level 2 id too means an upgrade from 2 to 3 leaves only the
                    // level 3 effect.
                    ProjectileHitVfxIds.Remove(projectileHitVfxLevel2Id);
                    ProjectileHitVfxIds.Add(projectileHitVfxLevel3Id);
                    break;
            }
        }

        /// <summary>
        /// Other levels keep the current projectileData.
        /// </summary>
        private void UpgradeProjectile(int level)
        {
            switch (level)
            {
                case 2:
                    projectileData = ContentManager.Instance.GetProjectileData(shockBallProjectileLevel2Id);
                    break;
                case 3:
                    projectileData = ContentManager.Instance.GetProjectileData(shockBallProjectileLevel3Id);
                    break;
            }
        }

        /// <summary>
        /// Async void, so TakeUpgrade returns before the new ball is spawned; any existing ball is
        /// removed first.
        /// </summary>
        private async void UpLevelBall(int level)
        {
            if (ball != null)
            {
                GameSpawnManager.Instance.RemoveObject(ball);
                ball = null;
            }

            IProjectileData projectileData = null;

            switch (level)
            {
                case 2:
                    projectileData = shockBallLevel2;
                    break;
                case 3:
                    projectileData = shockBallLevel3;
                    break;
            }

            // The new ball starts on the owner and is flagged for manual pool release, matching
            // the RemoveObject call at the top of this method.
            ball = await CreateBallAsync(projectileData);
            ball.Position = this.Owner.Position;
            ball.ManualPoolRelease = true;
        }

        public override async Task<ISpellProjectile> CreateProjectileAsync(
            IProjectileData data,
            float recoil = 0,
            int ricochetTime = 0
        )
        {
            // The spawn angle adds the owner's yaw, but the start direction rotates the cast
            // direction by the recoil alone; example: yaw 90 and recoil 10 spawn at 100 degrees.
            var recoilAngle = recoil + Owner.Rotation.eulerAngles.y;

            var startDirection = Quaternion.AngleAxis(recoil, Vector3.up) * castInfo.CastDirection.normalized;

            // The configured start offset is applied relative to the start direction as
            // SpellData.OffsetByCastDirect dictates, then added to the owner position.
            var offsetByCastDirect = GetProjectileOffsetPosition
            (
                startDirection,
                ArrayDataHelper.GetVector3(SpellData.ProjectileStartPositionOffset),
                SpellData.OffsetByCastDirect
            );

            var initPosition = Owner.Position + offsetByCastDirect;

            var additionSpeed = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_speed)
                .Total;

            var additionLifeTime = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_lifetime)
                .Total;

            var spellProjectile = await GameSpawnManager.Instance.CreateSpellProjectile(
                new CreateProjectileData
                {
                    Data = data,
                    LifeTime = data.LifeTime + additionLifeTime,
                    Speed = data.Speed + additionSpeed,
                    TurnRate = data.TurnRate
                },
                initPosition.x,
                initPosition.y,
                initPosition.z,
                recoilAngle);

            spellProjectile.CastInfo = castInfo;
            spellProjectile.StartDirection = startDirection;
            spellProjectile.Target = castInfo.Target;
            spellProjectile.TargetPosition = castInfo.TargetPosition;
            spellProjectile.StartPosition = initPosition;
            spellProjectile.OriginSpell = this;
            // Unlike the base spawn, the ricochet count is passed through to the projectile.
            spellProjectile.RicochetTime = ricochetTime;
            spellProjectile.AllowHitSameTarget = data.AllowHitSameTarget;
            spellProjectile.AllowBounce = data.CanBounce;
            spellProjectile.AllowPierceWall = data.CanPierceWall;
            // Without a target the projectile uses the ToDestination fly type and heads for
            // TargetPosition, which can be a dead target's last position.
            if (castInfo.Target != null)
            {
                spellProjectile.LoadProjectileScript(data.ProjectileScript, data.FlyType);
            }
            else
            {
                spellProjectile.LoadProjectileScript(data.ProjectileScript, SpellProjectileFlyType.ToDestination);
            }

            if (SpellHelper.HasLaunchVfxIds(this))
            {
                PlayVfxs(LaunchProjectileVfxIds, initPosition, Quaternion.identity, Owner, spellProjectile,
                    castInfo.Target);
            }


            if (SpellHelper.HasLaunchSfxId(SpellData))
            {
                PlaySfx(SpellData.LaunchProjectileSfxID, initPosition);
            }

            return spellProjectile;
        }

        /// <summary>
        /// Percent, flat, range and delay values are stored as thousandths; example: 1500 becomes
        /// 1.5, while target count and VFX ids stay whole.
        /// </summary>
        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            electroDamagePercent =
                Convert.ToInt32(GameHelper.GetDataValueByName("electro_damage_percent",
                    data.AdditionalDatas)) / 1000f;

            electroDamageFlat =
                Convert.ToInt32(GameHelper.GetDataValueByName("electro_damage_flat",
                    data.AdditionalDatas)) / 1000f;

            electroShockTargets =
                Convert.ToInt32(GameHelper.GetDataValueByName("electro_shock_target_count",
                    data.AdditionalDatas));

            electroShockRange =
                Convert.ToInt32(GameHelper.GetDataValueByName("electro_shock_range",
                    data.AdditionalDatas)) / 1000f;

            electroDelay =
                Convert.ToInt32(GameHelper.GetDataValueByName("electro_delay",
                    data.AdditionalDatas)) / 1000f;

            electroVfxID =
                Convert.ToInt32(GameHelper.GetDataValueByName("electro_shock_vfx_id",
                    data.AdditionalDatas));

            electroConnectVfxID =
                Convert.ToInt32(GameHelper.GetDataValueByName("electro_connect_vfx_id",
                    data.AdditionalDatas));

            var ballLevel2 = Convert.ToInt32(
                GameHelper.GetDataValueByName("ball_obs_lv_2", data.AdditionalDatas));

            var ballLevel3 = Convert.ToInt32(
                GameHelper.GetDataValueByName("ball_obs_lv_3", data.AdditionalDatas));

            // Orb ids are resolved to data now, and projectile and hit VFX ids are kept raw for
            // the upgrade helpers.
            shockBallLevel2 = ContentManager.Instance.GetProjectileData(ballLevel2);
            shockBallLevel3 = ContentManager.Instance.GetProjectileData(ballLevel3);

            shockBallProjectileLevel2Id = Convert.ToInt32(
                GameHelper.GetDataValueByName("projectile_lv_2", data.AdditionalDatas));
            shockBallProjectileLevel3Id = Convert.ToInt32(
                GameHelper.GetDataValueByName("projectile_lv_3", data.AdditionalDatas));

            projectileHitVfxLevel2Id = Convert.ToInt32(
                GameHelper.GetDataValueByName("projectile_hit_vfx_id_lv_2", data.AdditionalDatas));
            projectileHitVfxLevel3Id = Convert.ToInt32(
                GameHelper.GetDataValueByName("projectile_hit_vfx_id_lv_3", data.AdditionalDatas));
        }

        /// <summary>
        /// Percent bonus applies before the flat bonus; example: base 100, percent 0.2 and flat 10
        /// give 130.
        /// </summary>
        public override float GetSpellTotalDamage()
        {
            return base.GetSpellTotalDamage() * (1 + percentBonusDamage) + flatBonusDamage;
        }

        /// <summary>
        /// Falls back to the base delay whenever no level 2 override has been set.
        /// </summary>
        protected override float GetLaunchProjectileDelayEmission()
        {
            return overrideProjectileDelayEmission ?? base.GetLaunchProjectileDelayEmission();
        }

        protected override int GetProjectilesPerLaunch()
        {
            return base.GetProjectilesPerLaunch() + projectilePerLaunchBonus;
        }
    }
}
