/*
 * Channels a spit attack that fires a volley of blob projectiles at a fixed interval for as long
 * as the channel lasts. While it channels, the owner's other spells are locked, and each valid
 * blob hit takes time off the cooldown of a linked spell. StartChannel resets the volley timer and
 * looks up the linked spell. ChannelingUpdate fires volleys, and FinishChannel or Interrupt play
 * the closing animation. A level-cleared event listener, added in Active and removed in Disable,
 * interrupts the spell if it is casting or channeling at that moment.
 */
using System;
using System.Threading.Tasks;
using CombatSystem.Core;
using CombatSystem.Content;
using Helper;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class ChipmunkSkill2 : Spell
    {
        /// <summary>
        /// intervalDamage and timeReduceCooldown are in seconds, converted from millisecond data.
        /// timeCount is the time left until the next volley.
        /// </summary>
        private float intervalDamage, timeCount, timeReduceCooldown;
        private int chipmunkSpell1Id;
        private IProjectileData spitBlobProjectileData;
        private ISpell chipmunkSpell1;
        /// <summary>
        /// Records whether something outside this spell has locked it. StartCooldown uses this to
        /// decide whether to unlock the owner's other spells.
        /// </summary>
        private bool isLockBefore;

        public ChipmunkSkill2(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }

        public override void Active()
        {
            base.Active();

            // Must stay paired with the removal in Disable, or the handler keeps running after the
            // spell is disabled.
            APIEventManager.Dispatcher.RegisterListener(EventID.GameLevelCleared, OnLevelCleared);
        }

        public override void Disable()
        {
            base.Disable();

            APIEventManager.Dispatcher.RemoveListener(EventID.GameLevelCleared, OnLevelCleared);
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            // For example, an interval_damage of 250 becomes 0.25 seconds between volleys.
            intervalDamage = System.Convert.ToInt32(GameHelper.GetDataValueByName("interval_damage", data.AdditionalDatas)) / 1000f;
            chipmunkSpell1Id = System.Convert.ToInt32(GameHelper.GetDataValueByName("id_spell1", data.AdditionalDatas));
            timeReduceCooldown = System.Convert.ToInt32(GameHelper.GetDataValueByName("time_reduce_cooldown", data.AdditionalDatas)) / 1000f;
            // Looked up once. If it is null, LaunchProjectiles only runs the attached spell
            // scripts and spawns no blobs.
            spitBlobProjectileData = ContentManager.Instance.GetProjectileData(SpellData.ProjectileDataID);
        }

        protected override void StartChannel()
        {
            base.StartChannel();

            LockActiveOtherOwnerSpell(true);

            if (!string.IsNullOrEmpty(SpellData.CastAnimation))
            {
                // With UseAttackCastPoint, the animation speed is (1 + attack speed stat) ×
                // CastAnimationSpeed. For example, a stat of 0.5 and a speed of 1 gives 1.5;
                // otherwise only CastAnimationSpeed is used.
                var speed = 1 + Owner.Stats.GetBaseStat(BaseStatDefinitions.attack_spd).Total;
                Owner.AnimationController?.ResetTriggerAnimation(AnimationStates.hit.ToString());
                Owner.PlayAnimation(SpellData.CastAnimation, (SpellData.UseAttackCastPoint ? speed : 1 ) * SpellData.CastAnimationSpeed);
            }

            // Zero makes the first ChannelingUpdate fire a volley right away.
            timeCount = 0;

            if (SpellData.DashVulnerable)
            {
                // Added here and removed in FinishChannel, so the two calls must stay balanced.
                Owner.Status.IgnoreDamage.AddModifier(true);
            }

            // Looked up again at each channel start; ProjectileHitCharacter uses it to cut that
            // spell's cooldown.
            chipmunkSpell1 = Owner.GetSpellByID(chipmunkSpell1Id);
        }

        protected override void StartCooldown()
        {
            base.StartCooldown();
            // If the spell was locked from outside, the other spells stay locked.
            if (!isLockBefore)
            {
                LockActiveOtherOwnerSpell(false);
            }
        }

        protected override void FinishChannel()
        {
            base.FinishChannel();
            if (!string.IsNullOrEmpty(SpellData.CastAnimation))
            {
                Owner.AnimationController?.ResetTriggerAnimation(AnimationStates.hit.ToString());
                Owner.PlayAnimation(SpellData.FinishCastAnimation, SpellData.FinishCastAnimationSpeed);
            }

            if (SpellData.DashVulnerable)
            {
                Owner.Status.IgnoreDamage.RemoveModifier(true);
            }
        }

        protected override void ChannelingUpdate(float deltaTime)
        {
            base.ChannelingUpdate(deltaTime);
            // The countdown is clamped at zero and any overshoot is dropped, so volleys fire on
            // the first frame at or after each interval, never more than once per frame.
            timeCount = Math.Max(0, timeCount - deltaTime);
            if (timeCount == 0)
            {
                timeCount = intervalDamage;
                LaunchProjectiles();
            }
        }

        /// <summary>
        /// Being async void, this is not awaited by ChannelingUpdate, so a volley whose emission
        /// delays run longer than the interval overlaps the next one. Spell scripts launch first;
        /// then ProjectilePerLaunch blobs are created one after another, each with its own random
        /// recoil.
        /// </summary>
        public async override void LaunchProjectiles()
        {
            foreach (var script in SpellScripts)
            {
                script.LaunchProjectiles();
            }

            if (spitBlobProjectileData == null)
            {
                return;
            }

            float recoil = 0;

            var delayTimeSpan = TimeSpan.FromSeconds(SpellData.DelayPerEmission);

            for (var i = 0; i < SpellData.ProjectilePerLaunch; i++)
            {

                // Only blobs after the first wait DelayPerEmission. With a delay of 0 they still
                // spawn one by one, since each creation is awaited.
                if (i != 0 && SpellData.DelayPerEmission > 0f)
                {
                    await UniTask.Delay(delayTimeSpan);
                    recoil = UnityEngine.Random.Range(-SpellData.RecoilPerProjectileLaunch, SpellData.RecoilPerProjectileLaunch);
                    var spitBlob = await CreateSpitBlobAsync(spitBlobProjectileData, recoil);
                    ApplyVfxForProjectile(spitBlob, ProjectileVfxIds.ToArray());
                    continue;
                }

                recoil = UnityEngine.Random.Range(-SpellData.RecoilPerProjectileLaunch, SpellData.RecoilPerProjectileLaunch);

                var spitBlobProj = await CreateSpitBlobAsync(spitBlobProjectileData, recoil);

                ApplyVfxForProjectile(spitBlobProj, ProjectileVfxIds.ToArray());
            }
        }

        /// <summary>
        /// Turns the cast direction by the recoil angle around the vertical axis and offsets the
        /// spawn point from the owner. It aims at a point along that direction at a random fraction
        /// of the cast range, flattened to ground height. Speed and lifetime add the owner's bullet
        /// stats; for example, a data speed of 10 plus a bullet_speed of 2 gives 12.
        /// </summary>
        public virtual async Task<ISpellProjectile> CreateSpitBlobAsync(IProjectileData data, float recoil = 0f, int ricochetTime = 0)
        {
            var rotationEuler = Owner.Rotation.eulerAngles.y + recoil;

            var startDirection = (Quaternion.AngleAxis(recoil, Vector3.up) * castInfo.CastDirection).normalized;
            var posOffset = GetProjectileOffsetPosition(startDirection, Helper.ArrayDataHelper.GetVector3(SpellData.ProjectileStartPositionOffset), SpellData.OffsetByCastDirect);
            var initPosition = Owner.Position + posOffset;
            var targetPosition = Owner.Position + startDirection * GameHelper.PsudoRandom() * GetCastRange();
            targetPosition.y = 0;

            float addSpeed = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_speed).Total;
            float addLifeTime = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_lifetime).Total;
            var projectileData = new CreateProjectileData
            {
                Data = data,
                LifeTime = data.LifeTime + addLifeTime,
                Speed = data.Speed + addSpeed,
                TurnRate = data.TurnRate
            };
            // Everything set below is assigned after spawning, so the projectile has no cast info
            // or target until this await returns.
            var projectile = await GameSpawnManager.Instance.CreateSpellProjectile(projectileData, initPosition.x, initPosition.y, initPosition.z, rotationEuler);
            projectile.CastInfo = castInfo;
            projectile.StartDirection = startDirection;
            projectile.Target = castInfo.Target;
            projectile.TargetPosition = targetPosition;
            projectile.StartPosition = initPosition;
            projectile.OriginSpell = this;
            projectile.RicochetTime = ricochetTime;
            projectile.AllowHitSameTarget = data.AllowHitSameTarget;
            projectile.AllowBounce = data.CanBounce;
            projectile.AllowPierceWall = data.CanPierceWall;
            projectile.LoadProjectileScript(data.ProjectileScript, data.FlyType);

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

        protected override void ProjectileHitCharacter(IAttackableUnit character, ISpellProjectile projectile)
        {
            // The base handling runs before these checks, so only the cooldown cut below depends
            // on them.
            base.ProjectileHitCharacter(character, projectile);
            if (!ValidateTarget(character))
            {
                return;
            }

            if (!projectile.IsAlive())
            {
                return;
            }

            // If the projectile cannot hit the same target twice, a unit it has already collided
            // with gives no cooldown cut.
            if (!projectile.AllowHitSameTarget && projectile.CollidedObjects.Contains(character))
            {
                return;
            }

            // reduce skill 1 cooldown
            chipmunkSpell1.CurrentCooldown = Mathf.Max(0, chipmunkSpell1.CurrentCooldown - timeReduceCooldown);
        }

        public override void Interrupt()
        {
            base.Interrupt();
            if (!string.IsNullOrEmpty(SpellData.CastAnimation))
            {
                Owner.AnimationController?.ResetTriggerAnimation(AnimationStates.hit.ToString());
                Owner.PlayAnimation(SpellData.FinishCastAnimation, SpellData.FinishCastAnimationSpeed);
            }
        }

        void OnLevelCleared(object obj)
        {
            if (State == SpellState.Casting || State == SpellState.Channeling)
            {
                Interrupt();
            }
        }

        public override void Lock()
        {
            // Set before the base lock so the flag is in place when the lock is applied.
            isLockBefore = true;
            base.Lock();
        }

        public override void Unlock()
        {
            isLockBefore = false;
            base.Unlock();
        }
    }
}
