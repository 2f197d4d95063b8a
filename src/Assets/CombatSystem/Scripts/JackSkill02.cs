/*
 * Throws the owner's head as a projectile. On its first valid character hit, it spawns a second
 * projectile attached to that character. When either projectile reaches its destination, it is
 * disabled and flown back to the head bone over the configured time. Heal is then called for the
 * attached one, the head body part is shown again, and cooldown starts. The owner's other active
 * spells stay locked from FinishCast until StartCooldown, and the owner's death sends a live
 * attached projectile back to the head.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using DG.Tweening;
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class JackSkill02 : Spell
    {
        /// <summary>
        /// Fly-back duration in seconds, converted from milliseconds in the data, so 800 becomes
        /// 0.8.
        /// </summary>
        private float projectileBackTime;

        /// <summary>
        /// Projectiles are told apart by comparing their Data with this field and with
        /// projectileData.
        /// </summary>
        private IProjectileData attachingProjectileData;
        public ISpellProjectile attachingProjectile;

        private AttachTargetProjectile attachTargetProjectile;

        private bool isLockBefore;
        /// <summary>
        /// Set on the first valid hit and cleared when the attached projectile returns. While it is
        /// true, further hits of the thrown projectile are ignored, so at most one attachment
        /// exists at a time.
        /// </summary>
        protected bool attachedOnTarget = false;

        public JackSkill02(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }

        public override void Active()
        {
            base.Active();
            APIEventManager.Dispatcher.RegisterListener(EventID.CharacterDie, OnCharacterDie);
        }

        public override void Disable()
        {
            base.Disable();
            APIEventManager.Dispatcher.RemoveListener(EventID.CharacterDie, OnCharacterDie);
        }

        /// <summary>
        /// Acts only on the owner's own death while the spell is not disabled. Other victims are
        /// ignored.
        /// </summary>
        private async void OnCharacterDie(object e)
        {
            if (Status == SpellStatus.Disabled)
                return;

            var param = (ICharacterDieParameter)e;

            if (Owner == null || param.Victim != Owner)
                return;

            // Only a live SpellProjectile is sent back, and it is marked dead before the fly-back
            // starts.
            if (attachingProjectile as SpellProjectile != null && attachingProjectile != null && attachingProjectile.IsAlive())
            {
                attachingProjectile.SetDie();
                await TurnProjectileBackToHead(attachingProjectile, projectileBackTime);
            }
        }

        public override void OnSpellPostCast()
        {
            base.OnSpellPostCast();

            Owner.BodyPartManager.GetBodyPart(ExternalBodyParts.Head.ToString()).gameObject.SetActive(false);
        }

        /// <summary>
        /// Ends the cast without starting cooldown. Cooldown waits for a projectile to return in
        /// OnSpellProjectileReachedDestination.
        /// </summary>
        protected override void FinishCast()
        {
            if (!Helper.SpellHelper.HasDashPhase(SpellData))
            {
                Owner.AnimationController?.ResetTriggerAnimation(AnimationStates.hit.ToString());
                Owner.PlayAnimation(SpellData.FinishCastAnimation, SpellData.FinishCastAnimationSpeed);
                SwitchState(SpellState.Unknown);
            }

            //only one active skill is allow
            LockActiveOtherOwnerSpell(true);
            casted = false;
            if (CalculatedMaxAmmo > 0 && CurrentAmmo == 0)
                StartReload();

            if (SpellData.AfterCastSoftLockRotationTime > 0)
                Owner.ApplySoftLockRotation(Owner.Rotation.eulerAngles, SpellData.AfterCastSoftLockRotationTime);

            if (SpellData.CastCancelMovement)
                Owner.Status.LockMovement.RemoveModifier();

            if (SpellData.CastLockRotation)
                Owner.Status.LockRotation.RemoveModifier();
        }

        /// <summary>
        /// The attach projectile id is resolved to projectile data once, here.
        /// </summary>
        protected override void LoadAdditionalData(ISpellData data)
        {
            var attachProjectileID = Convert.ToInt32(GameHelper.GetDataValueByName("attach_projectile_id", data.AdditionalDatas));
            projectileBackTime = Convert.ToInt32(GameHelper.GetDataValueByName("head_fly_back_time", data.AdditionalDatas)) / 1000f;
            attachingProjectileData = ContentManager.Instance.GetProjectileData(attachProjectileID);
        }

        /// <summary>
        /// Only hits by the thrown projectile are handled, and only while nothing is attached. Base
        /// hit handling runs only after every check passes, so the attached projectile's hits get
        /// none here.
        /// </summary>
        protected async override void ProjectileHitCharacter(IAttackableUnit character, ISpellProjectile projectile)
        {
            if (projectile.Data == projectileData && attachedOnTarget == false)
            {
                if (!ValidateTarget(character) || !projectile.IsAlive()) return;

                if (!projectile.AllowHitSameTarget && projectile.CollidedObjects.Contains(character)) return;

                if (Owner.IsDead) return;

                // Set before the await, so a second hit arriving during creation is already
                // rejected.
                attachedOnTarget = true;
                base.ProjectileHitCharacter(character, projectile);
                attachingProjectile = await CreateAttachingProjectileAsync(attachingProjectileData, character);
                // The attached projectile's data must use an AttachTargetProjectile script,
                // otherwise this cast throws.
                attachTargetProjectile = (AttachTargetProjectile)attachingProjectile.ProjectileScript;
                attachTargetProjectile.SetAttachTarget(character);
            }
        }

        /// <summary>
        /// Spawns the projectile at the target's position plus the spell's start offset, computed
        /// with a zero direction. It adds the owner's bullet speed and lifetime bonuses, for
        /// example lifetime 3 + 0.5 = 3.5. It ties the projectile to the current cast info and to
        /// this spell.
        /// </summary>
        async Task<ISpellProjectile> CreateAttachingProjectileAsync(IProjectileData data, IAttackableUnit attachedTarget)
        {
            float angle = 0;
            var direct = Vector3.zero;
            var offsetPosition = GetProjectileOffsetPosition(direct, Helper.ArrayDataHelper.GetVector3(SpellData.ProjectileStartPositionOffset), SpellData.OffsetByCastDirect);
            var initPosition = attachedTarget.Position + offsetPosition;
            var additionalSpeed = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_speed).Total;
            var additionalLifetime = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_lifetime).Total;
            var projectile = await GameSpawnManager.Instance.CreateSpellProjectile(new CreateProjectileData
            {
                Data = data,
                LifeTime = data.LifeTime + additionalLifetime,
                Speed = data.Speed + additionalSpeed,
                TurnRate = data.TurnRate
            }, initPosition.x, initPosition.y, initPosition.z, angle);
            projectile.CastInfo = castInfo;
            projectile.StartDirection = direct;
            projectile.Target = attachedTarget;
            // Start and target positions are both the target's position at spawn time.
            projectile.TargetPosition = attachedTarget.Position;
            projectile.StartPosition = attachedTarget.Position;
            projectile.OriginSpell = this;
            projectile.RicochetTime = 0;
            projectile.AllowHitSameTarget = data.AllowHitSameTarget;
            projectile.AllowBounce = data.CanBounce;
            projectile.AllowPierceWall = data.CanPierceWall;

            projectile.LoadProjectileScript(data.ProjectileScript, data.FlyType);

            if (Helper.SpellHelper.HasLaunchVfxIds(this))
                PlayVfxs(LaunchProjectileVfxIds, initPosition, Quaternion.identity, Owner, projectile, castInfo.Target);

            if (Helper.SpellHelper.HasLaunchSfxId(SpellData))
                PlaySfx(SpellData.LaunchProjectileSfxID, initPosition);

            return projectile;
        }

        /// <summary>
        /// StartCooldown runs for every projectile that reaches its destination, including one
        /// matching neither data. The base handler runs only after the fly-back.
        /// </summary>
        public async override void OnSpellProjectileReachedDestination(bool isInterrupted, ISpellProjectile projectile)
        {
            if (projectile.Data == projectileData)
            {
                Debug.Log("Normal reach destination");
                projectile.ProjectileScript.Enabled = false;
                await TurnProjectileBackToHead(projectile, projectileBackTime);
                base.OnSpellProjectileReachedDestination(isInterrupted, projectile);

                Owner.BodyPartManager.GetBodyPart(ExternalBodyParts.Head.ToString()).gameObject.SetActive(true);
                
            }
            else if (projectile.Data == attachingProjectileData)
            {
                Debug.Log("Attach reach destination");
                projectile.ProjectileScript.Enabled = false;
                await TurnProjectileBackToHead(projectile, projectileBackTime);
                
                // Runs after the fly-back and before attachedOnTarget is cleared. It is empty
                // here, and JackBossSkill1 supplies the healing.
                Heal();
				
                // Clearing this lets the next thrown projectile attach again.
                attachedOnTarget = false;
                base.OnSpellProjectileReachedDestination(isInterrupted, projectile);
                
                Owner.BodyPartManager.GetBodyPart(ExternalBodyParts.Head.ToString()).gameObject.SetActive(true);
            }

            StartCooldown();
        }

        public virtual void Heal()
        {

        }
		
        /// <summary>
        /// Releases the lock set in FinishCast unless Lock marked this spell locked, and shows the
        /// head body part before base cooldown.
        /// </summary>
        protected override void StartCooldown()
        {
            if (!isLockBefore)
                LockActiveOtherOwnerSpell(false);

            Owner.BodyPartManager.GetBodyPart(ExternalBodyParts.Head.ToString()).gameObject.SetActive(true);
            base.StartCooldown();
        }

        /// <summary>
        /// Same straight-line teleport as in JackSkill01, but only for SpellProjectile instances.
        /// It stops early if the projectile or the head bone becomes null mid-flight.
        /// </summary>
        private async Task TurnProjectileBackToHead(ISpellProjectile projectile, float time)
        {
            if (Owner == null)
                return;

            var spellProjectile = projectile as SpellProjectile;
            if (spellProjectile == null)
                return;

            var headBone = Owner.BoneManager.GetBone(ExternalBones.Head.ToString());
            var startPosition = projectile.Position;

            if (!headBone)
                return;

            var currentTime = 0f;
            // With time 0 the loop never runs and the projectile stays where it is.
            while (currentTime < time)
            {
                currentTime += Time.deltaTime;
                if (projectile == null || headBone == null)
                    return;
                projectile.TeleportTo(Vector3.Lerp(startPosition, headBone.position, currentTime / time));
                await Cysharp.Threading.Tasks.UniTask.Yield();
            }
        }

        /// <summary>
        /// isLockBefore records an outside lock so that StartCooldown does not release the other
        /// spells.
        /// </summary>
        public override void Lock()
        {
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
