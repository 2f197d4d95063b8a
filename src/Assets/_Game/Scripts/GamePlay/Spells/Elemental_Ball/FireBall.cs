/*
 * Fires a fire spell at the nearest target on a fixed tick. When its main projectile lands, it
 * spawns a ground-level area blob whose data depends on the upgrade level. LoadAdditionalData
 * resolves the blob and orb projectile data from the spell's named extra values. TakeUpgrade
 * stores the bonus radius, bonus damage, burn buff and level, and later calls read these values.
 * Blobs are recognised by projectile ID: they skip obstacle handling and are despawned when they
 * arrive. Each upgrade also rebuilds the orbiting ball for the new level.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using System;
using System.Linq;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class FireBall : BaseElementalSkill
    {
        /// <summary>
        /// Blob data for levels 1 and 3; level 2 reuses the level 1 blob. CheckIsAoeProjectile
        /// compares against both without null checks, so they must be loaded before any projectile
        /// callback runs.
        /// </summary>
        private IProjectileData aoeBlobDataLevel1;
        private IProjectileData aoeBlobDataLevel3;
        /// <summary>
        /// Orb data that UpLevelBall uses for levels 2 and 3.
        /// </summary>
        private IProjectileData aoeBallOrbLevel2;
        private IProjectileData aoeBallOrbLevel3;

        private IAttackableUnit nearestTarget;
        /// <summary>
        /// Starts at 1 and is replaced by values[3] in TakeUpgrade. The blob choice, the AOE VFX
        /// slot and the orb data all read it.
        /// </summary>
        private int upgradeLevel = 1;

        private float bonusAoeRadius;
        private float bonusFlatDamage;
        /// <summary>
        /// Burn buff added by the last upgrade, kept so the next upgrade can remove it before
        /// adding its own; null until the first upgrade.
        /// </summary>
        private int? overrideBurnEffectBuffId;

        public FireBall(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }

        /// <summary>
        /// Copies each VFX list from the spell data, using an empty list when the source is null.
        /// Projectile VFX start empty. Only the first AOE VFX is kept, so TakeUpgrade can overwrite
        /// slot 0 with the entry for its level.
        /// </summary>
        protected override void InitializeListVfx(ISpellData spellData)
        {
            ChannelingVfxIds = spellData.ChannelingVfxIDs?.ToList() ?? new();
            CastingVfxIds = spellData.CastingVfxIDs?.ToList() ?? new();
            HitVfxIds = spellData.HitVfxIDs?.ToList() ?? new();

            ProjectileVfxIds = new();

            ProjectileHitVfxIds = spellData.ProjectileHitVfxIDs?.ToList() ?? new();
            LaunchProjectileVfxIds = spellData.LaunchProjectileVfxIDs?.ToList() ?? new();
            DashVfxIds = spellData.DashVfxIDs?.ToList() ?? new();

            AoeVfxIds = new();
            if (spellData.AoeVfxIDs != null && spellData.AoeVfxIDs.Length > 0)
                AoeVfxIds.Add(spellData.AoeVfxIDs[0]);
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            // The extra values are looked up by name and converted to int; a null lookup result
            // converts to 0.
            int aoeProjectileDataLv1ID = Convert.ToInt32(GameHelper.GetDataValueByName("aoe_projectile_lv_1", data.AdditionalDatas));
            int aoeProjectileDataLv3ID = Convert.ToInt32(GameHelper.GetDataValueByName("aoe_projectile_lv_3", data.AdditionalDatas));
            aoeBlobDataLevel1 = ContentManager.Instance.GetProjectileData(aoeProjectileDataLv1ID);
            aoeBlobDataLevel3 = ContentManager.Instance.GetProjectileData(aoeProjectileDataLv3ID);

            int aoeBallOrbLv2ID = Convert.ToInt32(GameHelper.GetDataValueByName("ball_obs_lv_2", data.AdditionalDatas));
            int aoeBallOrbLv3ID = Convert.ToInt32(GameHelper.GetDataValueByName("ball_obs_lv_3", data.AdditionalDatas));
            aoeBallOrbLevel2 = ContentManager.Instance.GetProjectileData(aoeBallOrbLv2ID);
            aoeBallOrbLevel3 = ContentManager.Instance.GetProjectileData(aoeBallOrbLv3ID);
        }

        /// <summary>
        /// values holds, in order: bonus AOE radius, bonus flat damage, burn buff ID and upgrade
        /// level. The first two are unboxed, so they must be boxed floats. For example, {1.5f, 10f,
        /// 42, 3} adds 1.5 to the radius and 10 to damage, swaps in buff 42, and picks AOE VFX
        /// index 2 and the level 3 orb.
        /// </summary>
        public override void TakeUpgrade(object[] values)
        {
            bonusAoeRadius = (float)values[0];
            bonusFlatDamage = (float)values[1];
            int burnEffectBuffId = Convert.ToInt32(values[2]);
            // Removes the base hit buffs and the previous override, so repeated upgrades do not
            // stack burn buffs.
            foreach (var id in SpellData.HitBuffIds)
            {
                HitBuffIds.Remove(id);
            }
            if (overrideBurnEffectBuffId.HasValue)
                HitBuffIds.Remove(overrideBurnEffectBuffId.Value);
            HitBuffIds.Add(burnEffectBuffId);
            overrideBurnEffectBuffId = burnEffectBuffId;
            upgradeLevel = Convert.ToInt32(values[3]);
            // Indexes by level minus one, so AoeVfxIDs needs at least upgradeLevel entries; level
            // 2 reads index 1.
            if (SpellData.AoeVfxIDs != null && SpellData.AoeVfxIDs.Length > 0)
                AoeVfxIds[0] = SpellData.AoeVfxIDs[upgradeLevel - 1];

            UpLevelBall(upgradeLevel);
        }

        /// <summary>
        /// Searches only once the countdown reaches zero and then resets it to tickRate. The
        /// countdown falls by frame time on every call, so a search runs about once per tickRate
        /// seconds whether or not a target is found.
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
        /// Despawns any current ball before creating the orb for the new level. Being async void,
        /// it returns to TakeUpgrade before the new ball exists.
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
                case 2: data = aoeBallOrbLevel2; break;
                case 3: data = aoeBallOrbLevel3; break;
            }
            if (ballData is null) return;


            ball = await CreateBallAsync(data);
            // Placed at the owner's position as of when creation finishes.
            ball.Position = Owner.Position;
            ball.ManualPoolRelease = true;
        }

        private bool CheckIsAoeProjectile(ISpellProjectile projectile)
        {
            return projectile.Data.ProjectileID == aoeBlobDataLevel1.ProjectileID ||
                projectile.Data.ProjectileID == aoeBlobDataLevel3.ProjectileID;
        }

        /// <summary>
        /// Blobs are despawned on arrival, and any projectile other than the spell's main one is
        /// ignored. For the main projectile, the landing point is captured and flattened to y = 0
        /// before base handling runs. After one yield to the end of the frame, a blob is spawned
        /// there. Exceptions are logged here because nothing awaits this method.
        /// </summary>
        public override async void OnSpellProjectileReachedDestination(bool isInterrupted, ISpellProjectile projectile)
        {
            try
            {
                if (CheckIsAoeProjectile(projectile))
                {
                    GameSpawnManager.Instance.RemoveObject(projectile);
                    return;
                }

                if (projectile.Data.ProjectileID != SpellData.ProjectileDataID)
                    return;

                Vector3 spawnPosition = projectile.Position;
                spawnPosition.y = 0;

                base.OnSpellProjectileReachedDestination(isInterrupted, projectile);

                await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);

                var data = GetProjectileDataByLevel(upgradeLevel);
                // Writes base radius plus bonusAoeRadius into the stored level data object itself,
                // so blobs created from it keep this radius until the next write.
                data.SphereRadius = GetSpellAoeCircleRadius();

                await CreateProjectileAsync(data, data.FlyType, spawnPosition, castInfo, 0);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
        }

        /// <summary>
        /// Level 3 has its own blob; any other level, including 2, uses the level 1 blob.
        /// </summary>
        private IProjectileData GetProjectileDataByLevel(int level)
        {
            if (level == 3)
                return aoeBlobDataLevel3;

            return aoeBlobDataLevel1;
        }

        /// <summary>
        /// Runs on each stay callback while a live projectile overlaps a valid target, applying the
        /// cast's on-projectile-hit buffs again on every call.
        /// </summary>
        public override void OnSpellProjectileTriggerHitStay(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
            if (!projectile.IsAlive())
                return;

            var target = hitObject.ColliderCallback.GetGameObject() as IAttackableUnit;
            if (!ValidateTarget(target))
                return;

            //apply buff
            ApplyBuffs(GetListEffectBuffByPhase(castInfo.AffectBuffs, this, ApplyEffectType.OnProjectileHit), Owner, target);
        }

        /// <summary>
        /// Blobs pass through obstacles: both obstacle handlers return early for them and defer to
        /// base for every other projectile.
        /// </summary>
        protected override void ProjectileCollideObstacle(IObstacle obstacle, Collision other, ISpellProjectile projectile)
        {
            if (CheckIsAoeProjectile(projectile))
                return;

            base.ProjectileCollideObstacle(obstacle, other, projectile);
        }

        protected override void ProjectileHitObstacle(IObstacle obstacle, ISpellProjectile projectile)
        {
            if (CheckIsAoeProjectile(projectile))
                return;

            base.ProjectileHitObstacle(obstacle, projectile);
        }

        /// <summary>
        /// For example, a base radius of 2 with a bonus of 1.5 gives 3.5, the radius each new blob
        /// receives.
        /// </summary>
        protected override float GetSpellAoeCircleRadius()
        {
            return base.GetSpellAoeCircleRadius() + bonusAoeRadius;
        }

        public override float GetSpellTotalDamage()
        {
            return base.GetSpellTotalDamage() + bonusFlatDamage;
        }

    }
}
