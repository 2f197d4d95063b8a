/*
 * A boss spell fires a line of wave projectiles along the cast direction, then after a set delay
 * fires a second line of AoE projectiles at the same offsets. LoadAdditionalData fills the
 * per-index scales, the AoE projectile data, the two AoE buff ids and the delay, and the launch
 * methods read all of these. Wave projectiles hit through the base trigger and collide handlers.
 * AoE projectiles apply a damage-over-time buff and a slow buff on each trigger-stay. The last
 * unit buffed is stored so that the GameLevelCleared listener can end its slow.
 */
using CombatSystem.Content;
using CombatSystem.GamePlay;
using Helper;
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using CombatSystem.Core;
using UnityEngine.Assertions;

namespace CombatSystem.Scripts
{
    public class MelonBossSpell05_New : Spell
    {
        private int aoeProjectileID;
        /// <summary>
        /// One scale per projectile index, read from scale_1, scale_2 and so on in thousandths;
        /// both launch loops index it by projectile number.
        /// </summary>
        private List<float> projectileScale = new List<float>();
        private IProjectileData aoeProjectileData;

        /// <summary>
        /// Seconds from starting the wave launch to starting the AoE launch; the config stores it
        /// in milliseconds.
        /// </summary>
        private float launchAoeDelay;

        /// <summary>
        /// Holds the DoT buff id first and then the slow buff id; both are applied together on each
        /// AoE trigger-stay.
        /// </summary>
        private List<int> aoeBuffIds = new List<int>();

        private int aoeSLowBuffId;
        private int aoeDotBuffId;

        /// <summary>
        /// Last unit hit by an AoE projectile; OnLevelCleared ends the slow buff on it.
        /// </summary>
        private IAttackableUnit target;
        public MelonBossSpell05_New(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
            APIEventManager.Dispatcher.RegisterListener(EventID.GameLevelCleared, OnLevelCleared);
        }

        ~MelonBossSpell05_New()
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.GameLevelCleared, OnLevelCleared);
        }

        public override void Active()
        {
            base.Active();
            APIEventManager.Dispatcher.RegisterListener(EventID.GameLevelCleared, OnLevelCleared);
        }

        public override void Disable()
        {
            base.Disable();
            APIEventManager.Dispatcher.RemoveListener(EventID.GameLevelCleared, OnLevelCleared);
        }

        /// <summary>
        /// Only the slow buff is ended here, and only on the one unit stored in target; the DoT
        /// buff and any earlier units keep their buffs.
        /// </summary>
        private void OnLevelCleared(object e)
        {
            Debug.Log("Water lemon level clear");
            if(target == null)
            {
                return;
            }
            var slowBuff = ContentManager.Instance.GetSpellBuffAddData(aoeSLowBuffId);

            if(slowBuff == null)
            {
                return;
            }
            target.EndBuff(slowBuff.BuffID);
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            aoeProjectileID = Convert.ToInt32(GameHelper.GetDataValueByName("aoe_projectile_id", data.AdditionalDatas));
            aoeProjectileData = ContentManager.Instance.GetProjectileData(aoeProjectileID);

            var dotBuffId = Convert.ToInt32(GameHelper.GetDataValueByName("aoe_dot_buff_id", data.AdditionalDatas));
            // This local shadows the field of the same name; the field is set from it at the end
            // of the method.
            var aoeSLowBuffId = Convert.ToInt32(GameHelper.GetDataValueByName("aoe_slow_buff_id", data.AdditionalDatas));
            // Milliseconds to seconds, for example 1500 becomes 1.5.
            launchAoeDelay = Convert.ToInt32(GameHelper.GetDataValueByName("launch_aoe_delay", data.AdditionalDatas)) / 1000f;

            aoeBuffIds.Add(dotBuffId);
            aoeBuffIds.Add(aoeSLowBuffId);

            //Only one scale stay in one spell 
            for (int i = 0; i < SpellData.ProjectilePerLaunch; i++)
            {
                // A stored value of 1000 gives scale 1, and 2000 doubles both the collider radius
                // and the model size of that index.
                projectileScale.Add(Convert.ToInt32(GameHelper.GetDataValueByName($"scale_{i + 1}", data.AdditionalDatas)) / 1000f);
            }

            this.aoeSLowBuffId = aoeSLowBuffId;
            this.aoeDotBuffId = dotBuffId;
        }

        /// <summary>
        /// LaunchWaveProjectiles is not awaited, so the AoE delay starts as soon as the wave launch
        /// first yields; with an emission delay the two lines can overlap in time.
        /// </summary>
        public override async void LaunchProjectiles()
        {
            LaunchWaveProjectiles();

            await UniTask.Delay(TimeSpan.FromSeconds(launchAoeDelay));

            LaunchAoeProjectiles();
        }

        private async void LaunchWaveProjectiles()
        {
            // Attached spell scripts launch first, even when this spell has no wave projectile
            // data.
            foreach (var spellScript in SpellScripts)
            {
                spellScript.LaunchProjectiles();
            }
            if (projectileData == null)
                return;
            var delayEmission = GetLaunchProjectileDelayEmission();
            var delayTimeSpan = TimeSpan.FromSeconds(delayEmission);
            var numProjectile = GetProjectilesPerLaunch();
            // Indexes projectileScale by i, so the projectile count must not exceed the number of
            // scales loaded from SpellData.ProjectilePerLaunch.
            for (int i = 0; i < numProjectile; i++)
            {
                var recoil = 0f;
                if (i > 0)
                {
                    // Adds the radii so that each sphere touches the previous one: inner indices
                    // count twice and the two ends once. With SphereRadius 0.5 and scales 1, 2, 1,
                    // index 1 sits at 0.5*2+0.5*1=1.5 and index 2 at 0.5*(1+2*2+1)=3.
                    for (int j = i; j >= 0; j--)
                    {
                        recoil += projectileData.SphereRadius * projectileScale[j];
                        if (j != i && j > 0 && i != 1)
                            recoil += projectileData.SphereRadius * projectileScale[j];
                    }
                }
                // The offset runs along the normalized cast direction, so the line extends forward
                // from the start point.
                var position = castInfo.CastDirection.normalized * recoil;
                // The size comes from the two calls below, not from the creation call.
                var projectile = await CreateProjectileAsync(projectileData, position, 1);
                projectile.SetColliderRadius(projectileData.SphereRadius * projectileScale[i]);
                projectile.SetModelScale(projectileScale[i]);
                ApplyVfxForProjectile(projectile, ProjectileVfxIds.ToArray());
                // With a zero emission delay, the whole line spawns without waiting between
                // projectiles.
                if (delayTimeSpan.TotalMilliseconds > 0)
                {
                    await UniTask.Delay(delayTimeSpan);
                }
            }
        }

        private async void LaunchAoeProjectiles()
        {
            var delayEmission = GetLaunchProjectileDelayEmission();
            var delayTimeSpan = TimeSpan.FromSeconds(delayEmission);
            var numProjectile = GetProjectilesPerLaunch();
            // Uses the same spacing as the wave line, so each AoE projectile starts at the
            // matching wave offset.
            for (int i = 0; i < numProjectile; i++)
            {
                var recoil = 0f;
                if (i > 0)
                {
                    for (int j = i; j >= 0; j--)
                    {
                        recoil += projectileData.SphereRadius * projectileScale[j];
                        if (j != i && j > 0 && i != 1)
                            recoil += projectileData.SphereRadius * projectileScale[j];
                    }
                }
                var position = castInfo.CastDirection.normalized * recoil;
                var projectile = await CreateProjectileAsync(aoeProjectileData, position, 1);
                // The collider radius still comes from the wave projectile's SphereRadius, not
                // from the AoE data.
                projectile.SetColliderRadius(projectileData.SphereRadius * projectileScale[i]);
                projectile.SetModelScale(projectileScale[i]);
                ApplyVfxForProjectile(projectile, ProjectileVfxIds.ToArray());
                if (delayTimeSpan.TotalMilliseconds > 0)
                {
                    await UniTask.Delay(delayTimeSpan);
                }
            }
        }

        /// <summary>
        /// Spawns at owner position plus the configured start offset plus the line offset, facing
        /// the owner's yaw. The owner's bonus bullet speed and lifetime are added to the data
        /// values. Then the cast info and behaviour flags are copied onto the projectile before its
        /// flight script is loaded.
        /// </summary>
        private async Task<ISpellProjectile> CreateProjectileAsync(IProjectileData data, Vector3 position,
           float scale)
        {
            var angle = Owner.Rotation.eulerAngles.y;
            var startDirection = castInfo.CastDirection.normalized;
            var offset = GetProjectileOffsetPosition(startDirection,
                  ArrayDataHelper.GetVector3(SpellData.ProjectileStartPositionOffset), SpellData.OffsetByCastDirect);
            var initPosition = Owner.Position + offset + position;
            var bonusSpeed = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_speed).Total;
            var bonusLifeTime = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_lifetime).Total;
            var projectile = await GameSpawnManager.Instance.CreateSpellProjectile(new CreateProjectileData
            {
                Data = data,
                LifeTime = data.LifeTime + bonusLifeTime,
                Speed = data.Speed + bonusSpeed,
                TurnRate = data.TurnRate
            }, initPosition.x, initPosition.y, initPosition.z, angle);
            projectile.CastInfo = castInfo;
            projectile.StartDirection = startDirection;
            projectile.Target = castInfo.Target;
            projectile.TargetPosition = castInfo.TargetPosition;
            projectile.StartPosition = initPosition;
            projectile.OriginSpell = this;
            projectile.RicochetTime = 0;
            projectile.AllowHitSameTarget = data.AllowHitSameTarget;
            projectile.AllowBounce = data.CanBounce;
            projectile.AllowPierceWall = data.CanPierceWall; ;

            projectile.LoadProjectileScript(data.ProjectileScript, data.FlyType);

            // Launch VFX and SFX play once per created projectile, at its own start position.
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

        public override void OnSpellProjectileTriggerHit(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
            if (GameController.Instance.CompleteGame) return;
            // Only wave projectiles reach the base hit handling; AoE projectiles are handled in
            // the stay callback instead.
            if (projectile.Data != projectileData) return;
            base.OnSpellProjectileTriggerHit(hitObject, projectile);
        }


        public override void OnSpellProjectileCollideHit(ICollisionDetector hitObject, Collision other, ISpellProjectile projectile)
        {
            if (GameController.Instance.CompleteGame) return;
            if (projectile.Data != projectileData) return;
            base.OnSpellProjectileCollideHit(hitObject, other, projectile);
        }

        public override void OnSpellProjectileTriggerHitStay(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
            if (GameController.Instance.CompleteGame) return;
            // The opposite of the check in the other handlers: only AoE projectiles, and only
            // while alive, apply buffs.
            if (projectile == null || !projectile.IsAlive() || projectile.Data == projectileData) return;
            var target = hitObject.ColliderCallback.GetGameObject() as IAttackableUnit;
            if (!ValidateTarget(target))
            {
                return;
            }

            // When same-target hits are disallowed, a unit already in CollidedObjects gets no
            // further buffs from this projectile.
            if (!projectile.AllowHitSameTarget && projectile.CollidedObjects.Contains(target)) return;
            

            // The buffs are applied on every stay callback that passes these checks, not once per
            // entry.
            ApplyBuffs(aoeBuffIds, Owner, target);
            // Assigns the field, because the local target shadows it.
            this.target = target;
        }
    }
}
