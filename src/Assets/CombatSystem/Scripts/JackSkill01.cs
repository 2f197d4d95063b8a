/*
 * Launches projectiles that circle the owner's transform. While the spell is in the Unknown state,
 * each further Execute cycles the orbit through three radius/speed steps with tweens instead of
 * casting again. The owner's head body part is hidden after the cast and shown again when cooldown
 * starts. Each valid character hit raises a stack counter. When a projectile reaches its
 * destination, it applies AOE and target effects, slides back to the head bone, is removed, and
 * plays the casting VFX if any stack was gained. Interrupt and the level-cleared event force every
 * orbiting projectile through that same end path.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UIElements;

namespace CombatSystem.Scripts
{
    public class JackSkill01 : Spell
    {
        /// <summary>
        /// Set to the last projectile created by LaunchProjectiles, which is null if that final
        /// creation returned null.
        /// </summary>
        public ISpellProjectile Projectile;

        /// <summary>
        /// Tween duration in seconds for both radius and speed changes, converted from milliseconds
        /// in the data.
        /// </summary>
        private float changeRadiusTime;
        int maxStack;

		/// <summary>
		/// Orbit scripts of the latest launch, which every radius and speed tween writes to.
		/// Cleared at each launch, on Interrupt and on level clear.
		/// </summary>
		List<OrbitProjectile> orbitProjectiles;
		/// <summary>
		/// Three steps: the spell's cast range, then the middle radius, then the max radius.
		/// orbitSpeeds uses the same indexing.
		/// </summary>
		float[] orbitRadiuses;
		float[] orbitSpeeds;

		/// <summary>
		/// Step the orbit is at or tweening toward. Execute wraps it 0→1→2→0, and ResetVariables
		/// sets it back to 0.
		/// </summary>
		int currentSelectedRadiusIndex;
		float lastOrbitRadius;
		float lastOrbitSpeed;
		/// <summary>
		/// Counts valid character hits by projectiles. Reset only in ResetVariables and checked
		/// after a projectile returns.
		/// </summary>
		int currentStack = 0;

		/// <summary>
		/// True while this spell is locked from outside, so StartCooldown skips
		/// LockActiveOtherOwnerSpell(false).
		/// </summary>
		bool isLockBefore;
		/// <summary>
		/// Kept so that a new change, or Disable, can kill a tween that is still playing.
		/// </summary>
		Tweener changeRadiusTween;
		Tweener changeSpeedTween;

		public JackSkill01(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
            orbitProjectiles = new List<OrbitProjectile>();
        }


        public override void Active()
        {
            base.Active();
            // Removed again in Disable.
            APIEventManager.Dispatcher.RegisterListener(EventID.GameLevelCleared, OnLevelCleared);
        }

        public override void Disable()
        {
            base.Disable();
            APIEventManager.Dispatcher.RemoveListener(EventID.GameLevelCleared, OnLevelCleared);

            // Killing running tweens stops them from writing radius or speed into projectiles
            // after the spell is disabled.
            if (changeRadiusTween != null && changeRadiusTween.IsPlaying())
                changeRadiusTween.Kill();
            if (changeSpeedTween != null && changeSpeedTween.IsPlaying())
                changeSpeedTween.Kill();
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            // Data values are integers in thousandths, so 2500 becomes 2.5.
            float middleRadius = Convert.ToInt32(GameHelper.GetDataValueByName("middle_radius", data.AdditionalDatas)) / 1000f;
            float maxRadius = Convert.ToInt32(GameHelper.GetDataValueByName("max_radius", data.AdditionalDatas)) / 1000f;
            changeRadiusTime = Convert.ToInt32(GameHelper.GetDataValueByName("radius_change_time", data.AdditionalDatas)) / 1000f;
            maxStack = Convert.ToInt32(GameHelper.GetDataValueByName("max_treat_or_trick_stack_level", data.AdditionalDatas));

            // The smallest orbit reuses the spell's cast range instead of a separate data value.
            orbitRadiuses = new float[] { SpellData.CastRange, middleRadius, maxRadius };
			float minSpeed = Convert.ToInt32(GameHelper.GetDataValueByName("min_radius_speed", data.AdditionalDatas)) / 1000f;
			float middleSpeed = Convert.ToInt32(GameHelper.GetDataValueByName("middle_radius_speed", data.AdditionalDatas)) / 1000f;
			float maxSpeed = Convert.ToInt32(GameHelper.GetDataValueByName("max_radius_speed", data.AdditionalDatas)) / 1000f;

			orbitSpeeds = new float[] { minSpeed, middleSpeed, maxSpeed };
			currentSelectedRadiusIndex = 0;
		}

		public override bool CanBeInteracted()
		{
			// Besides Ready, the Unknown, Channeling, WaitForCast and Reload states also accept
			// input. Accepting Unknown lets a press while projectiles orbit reach Execute's
			// orbit-step branch.
			if (SpellData.SpellType != SpellType.Active)
				return false;

            if (Status != SpellStatus.Activated)
                return false;

			switch (State)
			{
				case SpellState.Unknown:
				case SpellState.Ready:
				case SpellState.Channeling:
				case SpellState.WaitForCast:
				case SpellState.Reload:
					return true;
				default:
					return false;
			}
		}

		public override bool Execute(IAttackableUnit unit, Vector3 castDirect)
		{
			// FinishCast sets Unknown when there is no dash phase, which is while the projectiles
			// orbit. A press then steps the orbit instead of casting.
			if (State == SpellState.Unknown)
			{
				// Example: at index 2 the tweens start from the max radius and speed, the index
				// wraps to 0, and the orbit shrinks back to the cast range at the min speed.
				lastOrbitRadius = orbitRadiuses[currentSelectedRadiusIndex];
				lastOrbitSpeed = orbitSpeeds[currentSelectedRadiusIndex];
				currentSelectedRadiusIndex++;

				if (currentSelectedRadiusIndex >= orbitRadiuses.Length)
				{
					currentSelectedRadiusIndex = 0;
				}

				SetProjectilesOrbit(lastOrbitRadius, orbitRadiuses[currentSelectedRadiusIndex]);
				SetProjectileSpeed(lastOrbitSpeed, orbitSpeeds[currentSelectedRadiusIndex]);
				// Returning true without calling base means this press performs no normal cast.
				return true;
			}
			return base.Execute(unit, castDirect);
		}

		protected override void ResetVariables()
		{
			base.ResetVariables();
            currentSelectedRadiusIndex = 0;
			currentStack = 0;
		}

		/// <summary>
		/// Tweens every orbiting projectile's radius from lastOrbit to newOrbit over
		/// changeRadiusTime. A radius tween that is still playing is killed first so it stops
		/// writing.
		/// </summary>
		void SetProjectilesOrbit(float lastOrbit, float newOrbit, Action onComplete = null)
        {
            if (changeRadiusTween != null && changeRadiusTween.IsPlaying())
                changeRadiusTween.Kill();


            if (orbitProjectiles == null)
                return;

            changeRadiusTween = DOVirtual.Float(lastOrbit, newOrbit, changeRadiusTime, (value) =>
            {
                // The list is read on every update, so projectiles added during the launch loop
                // also get the current value.
                for (int i = 0; i < orbitProjectiles.Count; i++)
                {
                    orbitProjectiles[i].SetOrbitRadius(value);
                }
            }).OnComplete(() =>
            {
                onComplete?.Invoke();
            });
        }
        /// <summary>
        /// Same pattern as SetProjectilesOrbit, but it writes Projectile.Speed over the same
        /// duration.
        /// </summary>
        void SetProjectileSpeed(float lastSpeed, float newSpeed, Action onComplete = null)
		{
			if (changeSpeedTween != null && changeSpeedTween.IsPlaying())
				changeSpeedTween.Kill();

			if (orbitProjectiles == null)
				return;

            changeSpeedTween = DOVirtual.Float(lastSpeed, newSpeed, changeRadiusTime, (value) =>
			{
				for (int i = 0; i < orbitProjectiles.Count; i++)
				{
					orbitProjectiles[i].Projectile.Speed = value;
				}
			}).OnComplete(() =>
            {
                onComplete?.Invoke();
            });
		}

		public override void OnSpellPostCast()
        {
            base.OnSpellPostCast();

			// The head stays hidden while projectiles are out. StartCooldown makes it visible
			// again.
			Owner.BodyPartManager.GetBodyPart(ExternalBodyParts.Head.ToString()).gameObject.SetActive(false);
		}

        /// <summary>
        /// Ends the cast without starting cooldown, which waits for a projectile to reach its
        /// destination. It clears casted and reloads when an ammo spell has spent its last round.
        /// It then removes the movement and rotation locks added for the cast.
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
        /// Moves the projectile in a straight line, by teleports, from where it is to the head
        /// bone. The bone's position is re-read every frame so the line follows a moving owner.
        /// Lerp clamps t to 1, so the last frame lands on the bone even when currentTime
        /// overshoots. Example: time 0.5 at 60 fps takes about 30 steps. If time is 0, nothing
        /// moves.
        /// </summary>
        private async Task TurnProjectileBackToHead(ISpellProjectile projectile, float time)
        {
            if (Owner == null)
                return;

            if (projectile == null)
                return;

            var headBone = Owner.BoneManager.GetBone(ExternalBones.Head.ToString());
            var startPosition = projectile.Position;

            if (!headBone)
                return;

            var currentTime = 0f;
            while (currentTime < time)
            {
                currentTime += Time.deltaTime;
                projectile.TeleportTo(Vector3.Lerp(startPosition, headBone.position, currentTime / time));
                await UniTask.Yield();
            }
        }

        /// <summary>
        /// Cooldown starts only after the projectile has flown back and been removed. Callers do
        /// not wait for this.
        /// </summary>
        public async override void OnSpellProjectileReachedDestination(bool isInterrupted, ISpellProjectile projectile)
        {
            await ForceProjectileReachDestination(isInterrupted, projectile);
            StartCooldown();
        }

        /// <summary>
        /// Child spell scripts are always notified, even on interruption. AOE, direct effects, the
        /// fly-back, removal and the stack VFX run only when isInterrupted is false.
        /// </summary>
        async Task ForceProjectileReachDestination(bool isInterrupted, ISpellProjectile projectile)
        {
			foreach (var spell in this.SpellScripts)
			{
				spell.OnSpellProjectileReachedDestination(isInterrupted, projectile);
			}
			if (!isInterrupted)
			{
				// AOE VFX, SFX and effects use the projectile's position and facing, and only when
				// the data enables AOE on projectile reach.
				if (SpellData.AOEApplyType.HasFlag(SpellAOEApplyType.OnProjectileReachTarget))
				{
					if (Helper.SpellHelper.HasAoeVfx(this))
						PlayVfxs(AoeVfxIds, projectile.Position, projectile.Rotation, Owner, projectile);

					if (Helper.SpellHelper.HasAoeSfx(SpellData))
						PlaySfx(SpellData.AoeSfxID, projectile.Position, projectile);

					if(SpellData.ApplyEffectType.HasFlag(ApplyEffectType.OnAOE))
					{
						ApplyAoe(projectile.Position, projectile.FaceDirection, (targets) =>
						{
							ApplyAoeEffect(projectile.CastInfo, targets, projectile, ApplyEffectType.OnAOE | ApplyEffectType.OnProjectileReached);
						});
					}
				}

				if (projectile.Target != null)
				{
					// Direct effects go only to a target that still passes the spell's target
					// filter on arrival.
					if (Helper.SpellHelper.IsValidTarget(Owner, projectile.Target, SpellData.TargetFilterFlags))
					{
						if(SpellData.ApplyEffectType.HasFlag(ApplyEffectType.OnProjectileReached))
						{
							ApplyEffect(projectile.CastInfo, projectile.Target, projectile, GetListEffectBuffByPhase(castInfo.AffectBuffs, this, ApplyEffectType.OnProjectileReached));
						}
					}
				}

				

				// Removal waits for the fixed 0.5 second fly-back, so the projectile stays visible
				// while it returns.
				await TurnProjectileBackToHead(projectile, 0.5f);
				GameSpawnManager.Instance.RemoveObject(projectile);

                // currentStack is not cleared here, so later returns play the VFX again until
                // ResetVariables runs.
                if (currentStack > 0)
                    PlaySkillVfx();
            }

        }

        /// <summary>
        /// Releases the other-spell lock that FinishCast set, unless Lock marked this spell locked,
        /// and shows the head again. The try/catch logs any exception from the body-part lookup so
        /// that base.StartCooldown still runs.
        /// </summary>
        protected override void StartCooldown()
        {
            if(!isLockBefore)
				LockActiveOtherOwnerSpell(false);

			try
            {
                if (Owner != null && Owner.BodyPartManager != null)
                {
					var headBodyPart = Owner.BodyPartManager.GetBodyPart(ExternalBodyParts.Head.ToString());
					if (headBodyPart != null)
					{
						headBodyPart.gameObject?.SetActive(true);
					}
				}
            }catch(Exception e)
            {
                Debug.Log(e);
            }
            base.StartCooldown();
        }

		/// <summary>
		/// Replaces the orbit set with new projectiles. Each step applies the owner's bounce and
		/// pierce overrides, creates one projectile at the recoil angle and attaches its orbit
		/// script to the owner's transform. It then restarts both tweens from 0 toward the current
		/// step and waits the emission delay.
		/// </summary>
		public async override void LaunchProjectiles()
        {
			this.orbitProjectiles.Clear();

			foreach (var spell in this.SpellScripts)
			{
				spell.LaunchProjectiles();
			}

			if (projectileData == null) return;

			float angle = 0;

			var delayTimeEmission = GetLaunchProjectileDelayEmission();
			TimeSpan delayTimeSpan = TimeSpan.FromSeconds(delayTimeEmission);
            ISpellProjectile lastProjectile = null;
            for (int i = 0; i < GetProjectilesPerLaunch(); i++)
			{
				if (SpellData.RecoilPerProjectileLaunch == 0)
				{
					angle = 0;
				}
				else
				{
					// With recoil 10 the angle is a random value from -10 to 10.
					angle = UnityEngine.Random.Range(-SpellData.RecoilPerProjectileLaunch, SpellData.RecoilPerProjectileLaunch);
				}

				// The overrides are written into the spell's projectileData field, so they stay
				// set there after this launch.
				if(Owner.Stats.overrideBounce.HasValue)
					projectileData.CanBounce = Owner.Stats.overrideBounce.Value;
				if (Owner.Stats.overrideBounceLimit.HasValue)
					projectileData.BounceTimeLimitation = Owner.Stats.overrideBounceLimit.Value;
				if (Owner.Stats.overridePierce.HasValue)
					projectileData.CanPierceWall = Owner.Stats.overridePierce.Value;
				if (Owner.Stats.overridePierceLimit.HasValue)
					projectileData.ThroughWallTimeLimitation = Owner.Stats.overridePierceLimit.Value;
				var projectile = await CreateProjectileAsync(projectileData, angle);
                lastProjectile = projectile;

				if (projectile != null)
				{
					// The projectile script must be an OrbitProjectile, otherwise this cast
					// throws.
					var orbitProjectile = (OrbitProjectile)projectile.ProjectileScript;
					orbitProjectile.SetOrbitTarget(Owner.GameObject.transform);

					// Every new projectile restarts both tweens from 0, so all orbits grow outward
					// together again.
					SetProjectilesOrbit(0, orbitRadiuses[currentSelectedRadiusIndex]);
					SetProjectileSpeed(0, orbitSpeeds[currentSelectedRadiusIndex]);
					orbitProjectiles.Add(orbitProjectile);
					ApplyVfxForProjectile(projectile, ProjectileVfxIds.ToArray());
					// Only a created projectile waits the delay, and only when the delay is
					// positive. A null result moves straight to the next step.
					if(delayTimeSpan.TotalMilliseconds > 0)
						await UniTask.Delay(delayTimeSpan);
				}
			}
			Projectile = lastProjectile;
		}

		/// <summary>
		/// Base handles the hit first. The same validity, alive and same-target checks then decide
		/// whether the hit adds a stack.
		/// </summary>
		protected override void ProjectileHitCharacter(IAttackableUnit character, ISpellProjectile projectile)
        {
            base.ProjectileHitCharacter(character, projectile);

			if (!ValidateTarget(character) || !projectile.IsAlive()) return;

			if (!projectile.AllowHitSameTarget && projectile.CollidedObjects.Contains(character)) return;

			currentStack++;
        }

		void PlaySkillVfx()
		{
			PlayVfxs(CastingVfxIds, Owner.Position, Owner.Rotation, Owner, null, Owner);
		}

		/// <summary>
		/// Each SpellProjectile in the orbit is killed and sent through the end path without being
		/// awaited, so their fly-backs run side by side. Because isInterrupted is passed as false,
		/// effects and AOE still apply. The list is cleared before base.Interrupt.
		/// </summary>
		public async override void Interrupt()
		{
			foreach (var projectile in orbitProjectiles)
			{
				if (projectile.Projectile as SpellProjectile == null)
				{
					continue;
				}

				projectile.Projectile.SetDie();
				_ = ForceProjectileReachDestination(false, projectile.Projectile);
			}
			this.orbitProjectiles.Clear();
			base.Interrupt();
		}


		/// <summary>
		/// isLockBefore records an outside lock so that StartCooldown leaves the other spells' lock
		/// in place.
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

		/// <summary>
		/// Unlike Interrupt, projectiles are handled one at a time. For each one, cooldown starts,
		/// the end path is awaited, and then the projectile is killed, so the projectiles return
		/// one after another.
		/// </summary>
		async void OnLevelCleared(object obj)
		{
			foreach (var projectile in orbitProjectiles)
			{
				if (projectile.Projectile as SpellProjectile == null)
				{
					continue;
				}
				StartCooldown();
				await ForceProjectileReachDestination(false, projectile.Projectile);
				projectile.Projectile.SetDie();
			}

			this.orbitProjectiles.Clear();
		}
	}
}
