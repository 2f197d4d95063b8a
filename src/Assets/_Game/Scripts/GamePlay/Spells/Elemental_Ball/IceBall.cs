/*
 * Fires a frost spell at the nearest target on a fixed tick, with upgrades that change its hit
 * buff, damage, cooldown, projectile, hit VFX and orbiting ball. LoadAdditionalData reads the orb
 * data and the level 2 and 3 projectile and hit VFX IDs from named extra values. TakeUpgrade
 * stores the bonuses and level, then applies them through UpgradeProjectile, UpgradeVfx and
 * UpLevelBall. Only levels 2 and 3 change the projectile and hit VFX.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class IceBall : BaseElementalSkill
    {
        private IAttackableUnit nearestTarget;
        private int upgradeLevel = 1;

        private float flatBonusDamage;
        private float flatCooldownReduced;
        /// <summary>
        /// Slow buff added by the last upgrade, removed before the next upgrade adds its own; null
        /// before any upgrade.
        /// </summary>
        private int? overrideSlowBuffId;

        /// <summary>
        /// Orb data for levels 2 and 3, resolved once at load.
        /// </summary>
        private IProjectileData iceBallLevel2;
        private IProjectileData iceBallLevel3;
        private int projectileHitVfxLevel2Id;
        private int projectileHitVfxLevel3Id;
        /// <summary>
        /// Projectile IDs for levels 2 and 3; UpgradeProjectile fetches their data each time an
        /// upgrade is taken.
        /// </summary>
        private int projectileLevel2Id;
        private int projectileLevel3Id;

        public IceBall(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            int iceBallLv2ID = Convert.ToInt32(GameHelper.GetDataValueByName("ball_obs_lv_2", data.AdditionalDatas));
            int iceBallLv3ID = Convert.ToInt32(GameHelper.GetDataValueByName("ball_obs_lv_3", data.AdditionalDatas));
            iceBallLevel2 = ContentManager.Instance.GetProjectileData(iceBallLv2ID);
            iceBallLevel3 = ContentManager.Instance.GetProjectileData(iceBallLv3ID);

            projectileHitVfxLevel2Id = Convert.ToInt32(GameHelper.GetDataValueByName("projectile_hit_vfx_id_lv_2", data.AdditionalDatas));
            projectileHitVfxLevel3Id = Convert.ToInt32(GameHelper.GetDataValueByName("projectile_hit_vfx_id_lv_3", data.AdditionalDatas));

            projectileLevel2Id = Convert.ToInt32(GameHelper.GetDataValueByName("projectile_lv_2", data.AdditionalDatas));
            projectileLevel3Id = Convert.ToInt32(GameHelper.GetDataValueByName("projectile_lv_3", data.AdditionalDatas));
        }

        /// <summary>
        /// values holds, in order: slow buff ID, flat cooldown change, flat bonus damage and
        /// upgrade level. The two float entries must be boxed floats. Base hit buffs and the last
        /// override are removed before the new slow buff is added, so slows do not stack.
        /// </summary>
        public override void TakeUpgrade(object[] values)
        {
            int slowEffectBuffId = Convert.ToInt32(values[0]);
            foreach (var id in SpellData.HitBuffIds)
            {
                HitBuffIds.Remove(id);
            }
            if (overrideSlowBuffId.HasValue)
                HitBuffIds.Remove(overrideSlowBuffId.Value);
            HitBuffIds.Add(slowEffectBuffId);
            overrideSlowBuffId = slowEffectBuffId;
            flatCooldownReduced = (float)values[1];
            flatBonusDamage = (float)values[2];
            upgradeLevel = Convert.ToInt32(values[3]);

            // Switches the projectile, hit VFX and orb to the new level; for levels other than 2
            // and 3, the projectile and VFX stay unchanged.
            UpgradeProjectile(upgradeLevel);
            UpgradeVfx(upgradeLevel);
            UpLevelBall(upgradeLevel);
        }

        /// <summary>
        /// Searches once the countdown reaches zero or below, resets it to tickRate, and lowers it
        /// by frame time on every call.
        /// </summary>
        protected override void DetectAndShootEnemy()
        {
            if (currentTick <= 0)
            {
                nearestTarget = FindNearestTarget(GetActorPosition(), SpellData.CastRange, SpellData.UseRaycastFindTarget,
                    SpellData.TargetFilterFlags);
                if (nearestTarget is not null)
                {
                    Execute(nearestTarget, Vector3.zero);
                }
                currentTick = tickRate;
            }

            currentTick -= Time.deltaTime;
        }

        /// <summary>
        /// Replaces the spell's projectileData with the data for this level; any other level keeps
        /// the current data.
        /// </summary>
        private void UpgradeProjectile(int level)
        {
            switch (level)
            {
                case 2:
                    projectileData = ContentManager.Instance.GetProjectileData(projectileLevel2Id);
                    break;

                case 3:
                    projectileData = ContentManager.Instance.GetProjectileData(projectileLevel3Id);
                    break;
            }
        }

        /// <summary>
        /// Removes the old ball before awaiting the new one. Being async void, it lets TakeUpgrade
        /// return before the new ball exists.
        /// </summary>
        private async void UpLevelBall(int level)
        {
            if (ball != null)
            {
                GameSpawnManager.Instance.RemoveObject(ball);
                ball = null;
            }
            IProjectileData data = null;
            switch (level)
            {
                case 2: data = iceBallLevel2; break;
                case 3: data = iceBallLevel3; break;
            }
            ball = await CreateBallAsync(data);
            ball.Position = Owner.Position;
            ball.ManualPoolRelease = true;
        }

        /// <summary>
        /// Swaps the base projectile-hit VFX for the level's own. Level 3 also removes the level 2
        /// entry, so going from level 2 to 3 replaces that VFX instead of adding a second one.
        /// </summary>
        private void UpgradeVfx(int level)
        {
            switch (level)
            {
                case 2:
                    foreach (var id in SpellData.ProjectileHitVfxIDs)
                    {
                        ProjectileHitVfxIds.Remove(id);
                    }
                    ProjectileHitVfxIds.Add(projectileHitVfxLevel2Id);
                    break;
                case 3:
                    foreach (var id in SpellData.ProjectileHitVfxIDs)
                    {
                        ProjectileHitVfxIds.Remove(id);
                    }
                    ProjectileHitVfxIds.Remove(projectileHitVfxLevel2Id);
                    ProjectileHitVfxIds.Add(projectileHitVfxLevel3Id);
                    break;
            }
        }

        public override float GetSpellTotalDamage()
        {
            return base.GetSpellTotalDamage() + flatBonusDamage;
        }

        /// <summary>
        /// Adds the stored value to the base cooldown. For example, a base of 5 with a value of -1
        /// gives 4.
        /// </summary>
        public override float GetCoolDown()
        {
            return base.GetCoolDown() + flatCooldownReduced;
        }
    }
}
