/*
 * Runs a three-stage attack. When the main projectile lands, CreateClockBomb launches a clock bomb
 * from that spot. The bomb chases the nearest valid unit within range, or heads to a random nearby
 * point if there is none. When either kind of bomb arrives, it deals an area effect and plays hit
 * visuals, then leaves a lasting bomb field. Units that stay inside the field get the spell's hit
 * buffs through OnSpellProjectileTriggerHitStay. The empty projectile-hit overrides stop the base
 * spell from acting on direct contact.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using System;
using System.Threading.Tasks;
using UnityEngine;
using Helper;
using Helper.Math;

namespace CombatSystem.Scripts
{
    public class LunaSkill2 : Spell
    {
        
        /// <summary>
        /// Search radius for the bomb's target, converted from milliunits: 3000 becomes 3.0.
        /// </summary>
        private float clockBombTargetFindingRange;
        /// <summary>
        /// Template used when a target was found. The projectile is given that unit as its Target.
        /// </summary>
        private IProjectileData clockBombFollowTargetData;
        /// <summary>
        /// Template used when no target was found. The projectile heads to a random point instead.
        /// </summary>
        private IProjectileData clockBombGoToPositionData;
        /// <summary>
        /// Template for the lingering field spawned where a bomb lands.
        /// </summary>
        private IProjectileData clockBombField;
        private ISpellProjectile clockBomb;
        public LunaSkill2(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {

        }
        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            int followTargetProjId = Convert.ToInt32(GameHelper.GetDataValueByName("clock_bomb_target_projectile_id", data.AdditionalDatas));
            clockBombFollowTargetData = ContentManager.Instance.GetProjectileData(followTargetProjId);
            int nonTargetProjId = Convert.ToInt32(GameHelper.GetDataValueByName("clock_bomb_non_target_projectile_id", data.AdditionalDatas));
            clockBombGoToPositionData = ContentManager.Instance.GetProjectileData(nonTargetProjId);
            clockBombTargetFindingRange = Convert.ToInt32(GameHelper.GetDataValueByName("bomb_finding_range", data.AdditionalDatas)) / 1000f;
            int bombFieldId = Convert.ToInt32(GameHelper.GetDataValueByName("clock_bomb_field_id", data.AdditionalDatas));
            clockBombField = ContentManager.Instance.GetProjectileData(bombFieldId);
        }

        public override async void OnSpellProjectileReachedDestination(bool isInterrupted, ISpellProjectile projectile)
        {
            base.OnSpellProjectileReachedDestination(isInterrupted, projectile);
            // The branches are told apart by comparing the arriving projectile's data with each
            // stored template. The main projectile leads to a bomb, and a bomb leads to the AoE
            // and then the field.
            if (projectile.Data == projectileData)
            {
                clockBomb = await CreateClockBomb(projectile.Position);
            }
            else if (projectile.Data == clockBombFollowTargetData || projectile.Data == clockBombGoToPositionData)
            {
                // The callback receives the units hit by the area check. It applies effects
                // flagged for both the AOE phase and the projectile-hit phase, and plays the hit
                // VFX at the bomb's position.
                ApplyAoe(projectile.Position, projectile.FaceDirection, (targets) =>
                {
                    ApplyAoeEffect(castInfo, targets, projectile, ApplyEffectType.OnAOE | ApplyEffectType.OnProjectileHit);
                    PlayVfxs(ProjectileHitVfxIds, projectile.Position, projectile.Rotation, Owner, projectile, Owner);
                });
                // The field is spawned after ApplyAoe has been called, at the same position as the
                // bomb.
                await CreateBombFieldProjectileData(clockBombField, projectile.Position);
            }
        }

        public override void OnSpellProjectileTriggerHitStay(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
            // Matches by ProjectileID rather than by the data reference, so any projectile built
            // from the field template counts.
            if (projectile.Data.ProjectileID != clockBombField.ProjectileID) return;
            if (hitObject.ColliderCallback.GetGameObject() is not IAttackableUnit character) return;
            ApplyClockBombEffect(character);
        }

        private void ApplyClockBombEffect(IAttackableUnit character)
        {
            if (!ValidateTarget(character)) return;
            Debug.Log("bomb field ");
            // Bundles the cast, this spell, the owner and the unit. This parameter form of buff
            // application also passes the normal-attack damage setting and a callback.
            var actionData = new SpellActionParameter
            (
                castInfo,
                this,
                UseNormalAttackDamageLogic,
                null,
                owner: Owner,
                target: character,
                OnSpellActionCallback
            );
            ApplyBuffEffect(actionData, SpellData.HitBuffIds);
        }

        protected override void ProjectileCollideObstacle(IObstacle obstacle, Collision other, ISpellProjectile projectile)
        {
        }

        protected override void ProjectileHitObstacle(IObstacle obstacle, ISpellProjectile projectile)
        {
        }

        protected override void ProjectileHitCharacter(IAttackableUnit character, ISpellProjectile projectile)
        {
        }

        private async Task<ISpellProjectile> CreateClockBomb(Vector3 position)
        {
            // Height is flattened so the target search and the random fallback point are both
            // worked out on the ground plane.
            position.y = 0;
            var target = FindNearestTarget(position,clockBombTargetFindingRange, false, SpellData.TargetFilterFlags);
            IProjectileData data;
            Vector3 targetPosition;
            if (target == null) { 
                // With no target, each axis gets its own random offset in [-range, range]. With
                // range 3 the point falls within a 6-by-6 square centred on the landing spot.
                targetPosition = position + new Vector3(MathHelper.Random(-clockBombTargetFindingRange, clockBombTargetFindingRange), 0, MathHelper.Random(-clockBombTargetFindingRange, clockBombTargetFindingRange));
                data = clockBombGoToPositionData;
            }
            else
            {
                 targetPosition = target.Position;
                data = clockBombFollowTargetData;
            }
            var bullet_speed = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_speed).Total;
            // Owner stat bonuses are added to the template's lifetime and speed, the same way as
            // for the field.
            var bullet_lifetime = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_lifetime).Total;
            var createProjectileData = new CreateProjectileData
            {
                Data = data,
                LifeTime = data.LifeTime+ bullet_lifetime,
                Speed = data.Speed + bullet_speed,
                TurnRate = data.TurnRate,
            };

            var proj = await GameSpawnManager.Instance.CreateSpellProjectile(createProjectileData, position.x, 0, position.z, 0);
                
            proj.CastInfo = castInfo;
            // The direction points from the spawn point to the aim point. If the two are equal,
            // Unity's Normalize returns a zero vector.
            proj.StartDirection = Vector3.Normalize(targetPosition- position);
            proj.Target = target;
            proj.TargetPosition = targetPosition;
            proj.StartPosition = position;
            proj.OriginSpell = this;
            proj.RicochetTime = 0;
            proj.AllowHitSameTarget = data.AllowHitSameTarget;
            proj.AllowBounce = data.CanBounce;
            proj.AllowPierceWall = data.CanPierceWall;
            proj.LoadProjectileScript(data.ProjectileScript, data.FlyType);
            if (SpellHelper.HasLaunchVfxIds(this))
                PlayVfxs(LaunchProjectileVfxIds, position, Quaternion.identity, Owner, proj, castInfo.Target);
            if (SpellHelper.HasLaunchSfxId(SpellData))
                PlaySfx(SpellData.LaunchProjectileSfxID, position, null);
            return proj;
        }

        /// <summary>
        /// Spawns the stationary bomb field. It has no direction or target, and its start and
        /// target positions match. Unlike CreateClockBomb, it plays only the launch sound and no
        /// launch VFX.
        /// </summary>
        private async Task<ISpellProjectile> CreateBombFieldProjectileData(IProjectileData data, Vector3 position)
        {
            var bullet_speed = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_speed).Total;
            var bullet_lifetime = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_lifetime).Total;
            var createProjectileData = new CreateProjectileData
            {
                Data = data,
                LifeTime = data.LifeTime + bullet_lifetime,
                Speed = data.Speed + bullet_speed,
                TurnRate = data.TurnRate,
            };
            var proj = await GameSpawnManager.Instance.CreateSpellProjectile(createProjectileData, position.x, 0, position.z, 0);

            proj.CastInfo = castInfo;
            proj.StartDirection = Vector3.zero;
            proj.Target = null;
            proj.TargetPosition = position;
            proj.StartPosition = position;
            proj.OriginSpell = this;
            proj.RicochetTime = 0;
            proj.AllowHitSameTarget = data.AllowHitSameTarget;
            proj.AllowBounce = data.CanBounce;
            proj.AllowPierceWall = data.CanPierceWall;
            proj.LoadProjectileScript(data.ProjectileScript, data.FlyType);

            if (SpellHelper.HasLaunchSfxId(SpellData))
                PlaySfx(SpellData.LaunchProjectileSfxID, position, null);
            return proj;
        }
    }
}
