/*
 * Drives a boss spell that stands and channels, spitting blobs and dealing spinning area damage,
 * then rests before its cooldown. Execute starts the cast. The FinishCast override then opens the
 * channel phase. ChannelingUpdate runs two countdown timers during the channel: one launches spit
 * blobs and one applies area damage around the owner. When a spit blob reaches its destination, a
 * second melon blob projectile is spawned at that spot. FinishChannel puts the spell into
 * SpellState.Unknown. OnUpdate then counts the rest period, releases the owner's movement and
 * rotation locks, and starts the cooldown.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using Cysharp.Threading.Tasks;
using RecycleScrollRect;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Jobs;
using UnityEngine.Rendering.Universal;

namespace CombatSystem.Scripts
{
    public class MelonBossSpell03 : Spell
    {
        /// <summary>
        /// Rest length in seconds after the channel ends; currentStopTime counts up to it while the
        /// state is Unknown and is reset to 0 by FinishChannel.
        /// </summary>
        private float stopTime;
        private float currentStopTime;
        private int melonBlob2Id;
        /// <summary>
        /// Seconds between spit-blob volleys and between spin damage pulses during the channel; the
        /// matching current* fields count down to zero and are refilled with these rates.
        /// </summary>
        private float spitBlobRate;
        private float rotateDamageRate;
        private float currentSpitBlobTime;
        private float currentRotateDamageTiming;
        
        private int slashImpactVfxId;

        /// <summary>
        /// The spit blob uses the spell's own ProjectileDataID, and the melon blob uses
        /// blob_projectile_id. Projectiles are told apart by comparing their Data reference with
        /// spitBlobProjectileData.
        /// </summary>
        private IProjectileData spitBlobProjectileData;
        private IProjectileData melonBlobProjectileData;

        private Vector3 randomPosition;
        private Vector3 randomDirection;
        
        public MelonBossSpell03(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        { }

        public override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);
            
            if (State == SpellState.Unknown)
            {
                // The value is clamped to stopTime so that the equality test below can match
                // exactly. For example, with stopTime 1.5 and 0.4 s frames, it goes 0.4, 0.8, 1.2
                // and then 1.5, and the locks are released on that fourth frame.
                currentStopTime = Mathf.Min(currentStopTime + deltaTime, stopTime);
                if (currentStopTime == stopTime)
                {
                    // These removals undo the locks added in StartChannel when
                    // ChannelCancelMovement or ChannelLockRotation is set. They are then followed
                    // by the cooldown.
                    Owner.Status.LockMovement.RemoveModifier(true);
                    Owner.Status.LockRotation.RemoveModifier(true);
                    StartCooldown();
                }
            }
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            // Durations are stored in milliseconds and converted to seconds, so a rest_duration of
            // 1500 becomes 1.5.
            stopTime = Convert.ToInt32(GameHelper.GetDataValueByName("rest_duration", data.AdditionalDatas))/1000f;
            melonBlob2Id = Convert.ToInt32(GameHelper.GetDataValueByName("blob_projectile_id", data.AdditionalDatas));
            spitBlobRate = Convert.ToInt32(GameHelper.GetDataValueByName("blob_spit_rate", data.AdditionalDatas))/1000f;
            rotateDamageRate = Convert.ToInt32(GameHelper.GetDataValueByName("damage_interval_time", data.AdditionalDatas)) / 1000f;
            slashImpactVfxId = Convert.ToInt32(GameHelper.GetDataValueByName("slash_impact_vfx_id", data.AdditionalDatas));
            
            spitBlobProjectileData = ContentManager.Instance.GetProjectileData(SpellData.ProjectileDataID);
            melonBlobProjectileData = ContentManager.Instance.GetProjectileData(melonBlob2Id);
        }
        
        /// <summary>
        /// Unlike a plain cast end, this override goes straight into the channel when the spell has
        /// a channel phase. It also seeds the spit timer with a full interval, so the first volley
        /// comes one spitBlobRate after the channel starts.
        /// </summary>
        protected override void FinishCast()
        {
            casted = false;
            if (CalculatedMaxAmmo > 0 && CurrentAmmo == 0)
            {
                StartReload();
            }

            if (SpellData.AfterCastSoftLockRotationTime > 0)
            {
                Owner.ApplySoftLockRotation(Owner.Rotation.eulerAngles, SpellData.AfterCastSoftLockRotationTime);
            }

            if (SpellData.CastCancelMovement)
            {
                Owner.Status.LockMovement.RemoveModifier(true);
            }

            if (SpellData.CastLockRotation)
            {
                Owner.Status.LockRotation.RemoveModifier(true);
            }

            if (SpellHelper.HasChannelPhase(SpellData))
            {
                StartChannel();
                currentSpitBlobTime = spitBlobRate;
            }
        }

        /// <summary>
        /// Caches and variables are refreshed before the state test. A cast starts from Ready or
        /// WaitForCast, or mid-reload unless ForceFullReload requires the reload to finish.
        /// </summary>
        public override void Execute()
        {
            CalculateCache();
            ResetVariables();
            if (State == SpellState.Ready || State == SpellState.WaitForCast || (State == SpellState.Reload &&!SpellData.ForceFullReload))
            {
                // A max ammo of zero or less means the spell has no ammo limit; otherwise at least
                // one round must remain.
                if (CalculatedMaxAmmo <= 0 || CalculatedMaxAmmo > 0 && CurrentAmmo > 0)
                {
                    ResetTimer();
                    StartCast();
                }
            }
        }

        /// <summary>
        /// Both timers are clamped at zero so that the == 0 tests fire once per interval before
        /// they are refilled.
        /// </summary>
        protected override void ChannelingUpdate(float deltaTime)
        {
            base.ChannelingUpdate(deltaTime);
            currentSpitBlobTime = Math.Max(0, currentSpitBlobTime - deltaTime);
            currentRotateDamageTiming = Mathf.Max(0, currentRotateDamageTiming - deltaTime);

            if (currentSpitBlobTime == 0)
            {
                currentSpitBlobTime = spitBlobRate;
                LaunchProjectiles();
            }

            // The rotate timer is not reseeded when a channel starts, so it keeps its leftover
            // value between casts. On the first channel it is still 0, and a damage pulse fires on
            // the first channel frame.
            if (currentRotateDamageTiming == 0)
            {
                currentRotateDamageTiming = rotateDamageRate;
                ApplyRotateDamage();
            }
        }

        /// <summary>
        /// The area is centred on the owner and oriented by its facing. The resulting units are
        /// passed to ApplyRotateAoeEffect.
        /// </summary>
        private void ApplyRotateDamage()
        {
            ApplyAoe(Owner.Position, Owner.FaceDirection, ApplyRotateAoeEffect);
        }

        /// <summary>
        /// Each valid, non-null unit in the area gets the slash impact VFX and one
        /// SpellDamageAction built from the current castInfo, with no projectile.
        /// </summary>
        private void ApplyRotateAoeEffect(IEnumerable<IAttackableUnit> targets)
        {
            // just single action concept now
            ISpellAction action = new SpellDamageAction();
            foreach (IAttackableUnit target in targets)
            {
                if (target == null) continue;
                if (!ValidateTarget(target)) continue;
                PlayVfx(slashImpactVfxId, target.Position, Quaternion.identity, Owner, null, target);
                action.ExecuteAction(new SpellActionParameter(castInfo, this, false, null, Owner, target));
            }
        }

        /// <summary>
        /// Attached spell scripts launch first. Then ProjectilePerLaunch spit blobs are created,
        /// each with its own random spread in [-RecoilPerProjectileLaunch,
        /// RecoilPerProjectileLaunch] degrees.
        /// </summary>
        public override async void LaunchProjectiles()
        {
            foreach (var spellScript in SpellScripts)
            {
                spellScript.LaunchProjectiles();
            }
            
            if (spitBlobProjectileData == null)
                return;
            var recoil = 0f;
            var delayTimeSpan = TimeSpan.FromSeconds(SpellData.DelayPerEmission);
            for (int i = 0; i < SpellData.ProjectilePerLaunch; i++)
            {
                // The first blob is created without waiting. If DelayPerEmission is zero or
                // negative, every blob follows immediately. Otherwise each later blob waits
                // DelayPerEmission seconds.
                if (i == 0 || SpellData.DelayPerEmission <= 0)
                {
                    recoil = UnityEngine.Random.Range(-SpellData.RecoilPerProjectileLaunch, SpellData.RecoilPerProjectileLaunch);
                    var firstProjectile = await CreateSpitBlobAsync(spitBlobProjectileData, recoil);
                    ApplyVfxForProjectile(firstProjectile, ProjectileVfxIds.ToArray());
                    continue;
                }
                await UniTask.Delay(delayTimeSpan);
                recoil = UnityEngine.Random.Range(-SpellData.RecoilPerProjectileLaunch, SpellData.RecoilPerProjectileLaunch);
                var projectile = await CreateSpitBlobAsync(spitBlobProjectileData, recoil);
                ApplyVfxForProjectile(projectile, ProjectileVfxIds.ToArray());
            }
        }

        /// <summary>
        /// Builds one spit blob aimed along the cast direction turned by recoil degrees. It applies
        /// the owner's bonus bullet speed and lifetime, copies cast and hit settings onto the
        /// projectile, and plays the launch VFX and SFX when configured.
        /// </summary>
        public virtual async Task<ISpellProjectile> CreateSpitBlobAsync(IProjectileData data, float recoil = 0,
            int ricochetTime = 0)
        {
            // The yaw and the flight direction both include recoil. For example, with an owner yaw
            // of 90 and a recoil of 10, the projectile spawns facing 100 degrees.
            var angle = Owner.Rotation.eulerAngles.y + recoil;
        
            //direct depend on recoil
            var startDirection = (Quaternion.AngleAxis(recoil, Vector3.up) * castInfo.CastDirection).normalized;
            var offset = GetProjectileOffsetPosition(startDirection,
                ArrayDataHelper.GetVector3(SpellData.ProjectileStartPositionOffset), SpellData.OffsetByCastDirect);
            var initPosition = Owner.Position + offset;
            // The landing point lies along startDirection at cast range scaled by
            // GameHelper.PsudoRandom(), flattened to y = 0. This is where the blob ends its flight
            // and the melon blob appears.
            var targetPosition = Owner.Position + startDirection * GameHelper.PsudoRandom() * GetCastRange();
            targetPosition.y = 0;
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
                PlayVfxs(LaunchProjectileVfxIds, initPosition, Quaternion.identity, Owner, projectile,
                    castInfo.Target);
            }

            if (SpellHelper.HasLaunchSfxId(SpellData))
            {
                PlaySfx(SpellData.LaunchProjectileSfxID, initPosition);
            }

            return projectile;
        }

        /// <summary>
        /// Only spit blobs spawn a melon blob at their arrival position. Other projectiles,
        /// including the melon blob itself, go straight to the base handling.
        /// </summary>
        public override async void OnSpellProjectileReachedDestination(bool isInterrupted, ISpellProjectile projectile)
        {
            if (projectile.Data == spitBlobProjectileData)
            {
                await CreateProjectileAsync(melonBlobProjectileData, melonBlobProjectileData.FlyType, projectile.Position, castInfo, 0);
            }
            base.OnSpellProjectileReachedDestination(isInterrupted, projectile);
        }

        /// <summary>
        /// Hits are handled on every trigger-stay event while the projectile is alive, so a unit
        /// standing in a projectile is processed repeatedly.
        /// </summary>
        public override void OnSpellProjectileTriggerHitStay(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
            if (!projectile.IsAlive()) return;
            var target = hitObject.ColliderCallback.GetGameObject() as IAttackableUnit;
            ProjectileHitCharacter(target, projectile);
        }
        /// <summary>
        /// The collide and trigger-enter events are emptied, which leaves trigger-stay as the only
        /// hit path.
        /// </summary>
        public override void OnSpellProjectileCollideHit(ICollisionDetector hitObject, Collision other, ISpellProjectile projectile)
        { }
        public override void OnSpellProjectileTriggerHit(ICollisionDetector hitObject, ISpellProjectile projectile)
        { }

        /// <summary>
        /// Enters the channel. It marks this as the owner's current spell, resets channel time and
        /// makes the owner ignore stuns. It then plays channel VFX, SFX and animation, optionally
        /// faces the cast direction, and adds movement and rotation locks when configured.
        /// </summary>
        protected override void StartChannel()
        {
            Owner.CurrentSpell = this;
            CurrentChannelTime = 0;
            // The IgnoreStun modifier is removed in FinishChannel.
            Owner.Status.IgnoreStun.AddModifier(true);
            SwitchState(SpellState.Channeling);
            if (SpellHelper.HasChannelingVfx(this))
            {
                PlayVfxs(ChannelingVfxIds, castInfo.TargetPosition, Owner.Rotation, Owner, null, castInfo.Target);
            }

            if (SpellHelper.HasChannelingSfx(SpellData))
            {
                PlaySfx(SpellData.ChannelSfxID, castInfo.TargetPosition, Owner);
            }

            if (!string.IsNullOrEmpty(SpellData.ChannelAnimation))
            {
                Owner.AnimationController?.ResetTriggerAnimation(AnimationStates.hit.ToString());
                Owner.PlayAnimation(SpellData.ChannelAnimation, SpellData.ChannelAnimationSpeed);
            }
            OnSpellPreChannel();
            if (SpellData.ForceFaceToDirect)
            {
                Owner.SetRotation(new Vector3(0, GameHelper.Angle(castInfo.CastDirection), 0));
            }

            if (SpellData.ChannelCancelMovement)
            {
                Owner.StopMovement();
                Owner.Status.LockMovement.AddModifier(true);
            }

            if (SpellData.ChannelLockRotation)
            {
                Owner.Status.LockRotation.AddModifier(true);
            }
        }

        /// <summary>
        /// Ends the channel without starting a cooldown. The owner is stopped and loses stun
        /// immunity, and the rest timer is zeroed. The Unknown state then lets OnUpdate run the
        /// rest period.
        /// </summary>
        protected override void FinishChannel()
        {
            Owner.StopMovement();
            Owner.PauseAnimation(AnimationStates.running.ToString());
            Owner.Status.IgnoreStun.RemoveModifier(true);
            currentStopTime = 0;
            
            Owner.AnimationController?.ResetTriggerAnimation(AnimationStates.hit.ToString());
            Owner.PlayAnimation(SpellData.FinishCastAnimation, SpellData.FinishCastAnimationSpeed);
            
            OnSpellPostChanneling();
            SwitchState(SpellState.Unknown);
        }

        /// <summary>
        /// After the base interrupt, the trigger named by FinishCastAnimation is reset so that a
        /// pending finish animation does not play.
        /// </summary>
        public override void Interrupt()
        {
            base.Interrupt();
            Owner.AnimationController.ResetTriggerAnimation(SpellData.FinishCastAnimation);
        }
    }
}
