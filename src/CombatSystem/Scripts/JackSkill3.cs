/*
 * Fires a burst of projectiles while a channelled cast runs. Execute builds a cast record centred
 * on the owner. CastingUpdate then counts a fire timer on each tick and calls CreateFire once per
 * elapsed interval, up to the spell's projectiles-per-launch count. Each projectile flies toward a
 * random nearby enemy, or toward a random ground point if no enemy is near. OnSpellCast hides the
 * head and starts the looping animation, and FinishCast or Interrupt restores both. ResetTimer and
 * ResetVariables clear the fire timer and the shot counter.
 */
using UnityEngine;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using CombatSystem.Content;
using CacheComponent;
using FuzzyLogicAPI.Examples;
using System;
using System.Linq;
using System.Collections.Generic;
using MEC;
using Helper;

namespace CombatSystem.Scripts
{
    public class JackSkill03 : Spell
    {
        /// <summary>
        /// Seconds between shots, converted from milliseconds in the spell data.
        /// </summary>
        private float fireInterval;
        /// <summary>
        /// Time gathered toward the next shot. CastingUpdate keeps it clamped to fireInterval.
        /// </summary>
        private float currentFireInterval;
        /// <summary>
        /// Number of shots fired in the current cast. CastingUpdate compares it with
        /// SpellData.ProjectilePerLaunch.
        /// </summary>
        private int currentIntervalTurn;

        public JackSkill03(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {

        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            // The data value is in milliseconds, so 250 becomes 0.25 seconds.
            fireInterval = Convert.ToInt32(GameHelper.GetDataValueByName("fire_interval", data.AdditionalDatas)) / 1000f;
        }
        
        public override bool Execute(IAttackableUnit unit, Vector3 castDirect)
        {
            // A spell on cooldown refuses the cast and builds no CastInfo.
            if (State == SpellState.Cooldown) return false;
            // Damage and buffs are captured here once per cast. CreateFire copies them into every
            // shot of the burst.
            castInfo = new CastInfo
            {
                From = Owner,
                CastDirection = castDirect,
                TargetPosition = Owner.Position,
                Target = Owner,
                AffectBuffs = GetAllBuffs(this).ToList(),
                Damage = GetSpellTotalDamage()
            };
            Execute();
            return true;
        }
        
        
        protected override void ResetTimer()
        {
            base.ResetTimer();
            // Clears the shot timer so the next cast waits a full interval before its first shot.
            currentFireInterval = 0;
        }

        protected override void ResetVariables()
        {
            base.ResetVariables();
            // Clears the shot counter so the next cast can fire its full burst again.
            currentIntervalTurn = 0;
        }

        protected override void CastingUpdate(float deltaTime)
        {
            
            if (interrupted) return;
            CalculatedCastCancelPoint = GetAnimationCastCancelPoint();
            // Cast time is clamped to the cancel point, so the FinishCast check below is reached
            // exactly.
            CurrentCastTime = Mathf.Min(CalculatedCastCancelPoint, CurrentCastTime + deltaTime);
            // Because the value is clamped, the equality test below can succeed. With fireInterval
            // 0.25 and a limit of 4, shots fire at about 0.25, 0.5, 0.75 and 1.0 seconds, provided
            // the cast lasts that long. Any overshoot of deltaTime is dropped when the timer
            // resets to zero.
            currentFireInterval = Mathf.Min(fireInterval, currentFireInterval + deltaTime);
            if (currentFireInterval == fireInterval && currentIntervalTurn < SpellData.ProjectilePerLaunch)
            {
                currentIntervalTurn++;
                currentFireInterval = 0;
                CreateFire();
            }
            if (CurrentCastTime >= CalculatedCastTime && casted == false)
            {
                OnSpellCast();
            }
            if (CurrentCastTime >= CalculatedCastCancelPoint)
            {
                FinishCast();
            }
            
        }
        public override void OnSpellCast()
        {
            
            Owner.AnimationController.PlayBoolAnimation("is_casting_skill_3", 1);
            // Hides the head part while the skill animation plays. FinishCast and Interrupt turn
            // it back on.
            Owner.BodyPartManager.GetBodyPart(ExternalBodyParts.Head.ToString()).gameObject.SetActive(false);
        }

        protected override void FinishCast()
        {
            Owner.AnimationController.PauseBoolAnimation("is_casting_skill_3", 1);
            Owner.BodyPartManager.GetBodyPart(ExternalBodyParts.Head.ToString()).gameObject.SetActive(true);
            base.FinishCast();
        }

        private async void CreateFire()
        {
            // Create Projectile from castInformation and projectile data template

            ICastInfo castInfo1 = new CastInfo();
            castInfo1.From = Owner;
            castInfo1.Target = null;
            castInfo1.Damage = castInfo.Damage;
            castInfo1.AffectBuffs = castInfo.AffectBuffs;
            IEnumerable<IAttackableUnit> rangeTargets = FindNearTargets(GetActorPosition(),SpellData.CastRange,SpellData.UseRaycastFindTarget, SpellData.TargetFilterFlags);
            int amount = rangeTargets.Count();
            if(amount == 0)
            {
                // With no unit in range, a random angle and a random distance up to CastRange pick
                // a point around the owner. Example: angle 90° and length 2 give an offset of (0,
                // 0, 2). The height is forced to 0.
                float angle = Mathf.Deg2Rad * UnityEngine.Random.Range(0f, 360f);
                float length = UnityEngine.Random.Range(0, SpellData.CastRange);
                float x = length * Mathf.Cos(angle);
                float z = length * Mathf.Sin(angle);
                castInfo1.TargetPosition = new Vector3(Owner.Position.x + x, 0, Owner.Position.z + z);
            }
            else castInfo1.TargetPosition = rangeTargets.ElementAt(UnityEngine.Random.Range(0, amount)).Position;
            ISpellProjectile projectile = await CreateProjectileAsync(projectileData, projectileData.FlyType, Owner.Position + SpellData.ProjectileStartPositionOffset.GetVector3(), castInfo1);
            // Add additional vfx to projectile
            ApplyVfxForProjectile(projectile, ProjectileVfxIds.ToArray());

        }

        /// <summary>
        /// Builds a filter parameter with the owner as source. The unit search itself is handed to
        /// GameController.
        /// </summary>
        private IEnumerable<IAttackableUnit> FindNearTargets(Vector3 position, float range, bool useRaycast, TargetFilter filter, List<IGameObject> exceptions = null)
        {
            var parameter = new TargetFilterParameter
            {
                SourceUnit = Owner,
                Filter = filter,
            };
            return GameController.Instance.FindNearUnits(position, parameter, range, useRaycast, exceptions);
        }

        public override void Interrupt()
        {
            // Same cleanup as FinishCast, so an interrupted cast also shows the head again and
            // stops the animation.
            Owner.AnimationController.PauseBoolAnimation("is_casting_skill_3",1);
            Owner.BodyPartManager.GetBodyPart(ExternalBodyParts.Head.ToString()).gameObject.SetActive(true);
            base.Interrupt();
        }
    }
}
