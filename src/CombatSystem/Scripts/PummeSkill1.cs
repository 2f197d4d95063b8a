/*
 * Makes the owner leap to a random point within cast range, then fire projectiles on landing.
 * Execute ignores the requested target and direction, picks a random yaw and distance, builds its
 * own cast info and starts the spell. The dash hooks move the owner toward that point, cut the
 * path short at obstacles, and lift only the graphic along an arc whose peak grows with jump
 * distance. On landing they drop the graphic, play the ground impact VFX, and launch projectiles.
 * Stun and knock-back immunity are added when the dash starts and removed when it stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class PummeSkill1 : Spell
    {
        /// <summary>
        /// The height and range values are stored as thousandths in the data and divided by 1000,
        /// so 1500 becomes 1.5.
        /// </summary>
        private float       minDashHeight;
        private float       maxDashHeight;
        private float       dashDistance;
        /// <summary>
        /// Peak height for the current dash, set at dash start from its horizontal distance.
        /// </summary>
        private float       dashHeight;
        private float       currentHeight;
        private float       minJumpRange;
        private List<int> groundImpactVfxs;
        public override void Active()
        {
            base.Active();
        }

        public PummeSkill1(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner,
            data, equipment)
        {
            minDashHeight = Convert.ToInt32(GameHelper.GetDataValueByName("min_dash_height", data.AdditionalDatas))/1000f;
            maxDashHeight = Convert.ToInt32(GameHelper.GetDataValueByName("max_dash_height", data.AdditionalDatas))/1000f;
            minJumpRange = Convert.ToInt32(GameHelper.GetDataValueByName("min_jump_range", data.AdditionalDatas)) /1000f;
            groundImpactVfxs =
                new List<int>() { Convert.ToInt32(GameHelper.GetDataValueByName("ground_impact_vfx", data.AdditionalDatas)) };
        }

        public override bool Execute(IAttackableUnit unit, Vector3 castDirect)
        {
            // A spell on cooldown refuses the cast and reports false.
            if (State == SpellState.Cooldown)
                return false;

            // The random value is scaled by 360 into a yaw in degrees.
            var angle = GameHelper.PsudoRandom() * 360;

            // Rotates world forward about the vertical axis, giving a horizontal unit direction.
            var randomDir         = Quaternion.Euler(0f, angle, 0f) * new Vector3(0f, 0f, 1);
            // The distance is drawn between min_jump_range and the spell's cast range.
            var targetPos = Owner.Position+ randomDir *UnityEngine.Random.Range(minJumpRange,SpellData.CastRange);

            // The passed unit and direction are not used; the cast always has no target unit and
            // aims at the random point.
            ICastInfo info = new CastInfo()
            {
                From            = Owner,
                CastDirection   = randomDir,
                TargetPosition  = targetPos,
                Target          = null,
                Damage          = GetSpellTotalDamage(),
                AffectBuffs     = GetAllBuffs(this).ToList()
            };
            castInfo = info;
            Execute();
            return true;
        }
        
        /// <summary>
        /// The dash moves the owner itself.
        /// </summary>
        protected override IAttackableUnit GetDashTarget()
        {
            return Owner;
        }
        
        protected override Vector3 GetDashDirection()
        {
            return (castInfo.TargetPosition - GetActorPosition()).normalized;
        }
        
        public override void OnSpellStartDashing(IDashMetadata dashMetadata)
        {
            Owner.Status.IgnoreStun.AddModifier(true);
            Owner.Status.IgnoreKnockBack.AddModifier(true);
            base.OnSpellStartDashing(dashMetadata);
            
            var position = GetActorPosition();
            // Height is dropped so only horizontal distance sets the arc.
            var destination = dashMetadata.Destination - position;
            destination.y = 0;
            dashDistance = destination.magnitude;
            // Peak height scales with distance over cast range; min 1, max 3, range 10 and a
            // 5-unit dash give 2. Lerp clamps, so longer dashes get the max height.
            dashHeight = Mathf.Lerp(minDashHeight, maxDashHeight, dashDistance / SpellData.CastRange);
            currentHeight = 0;
        }

        /// <summary>
        /// Stops the dash where an obstacle blocks the path, allowing for the owner's radius, and
        /// returns the distance to that point.
        /// </summary>
        protected override float GetCalculateDistance()
        {
            var target = GetDashTarget();
            var intersection = GameplayHelper.GetDashFinalPosition(target.Position, castInfo.TargetPosition, target.MoveController.CharacterRadius, target.MoveController.GetObstacleLayerMask());
            
            return (intersection - target.Position).magnitude;
        }
        
        public override void OnSpellDashing(IDashMetadata dashMetadata)
        {
            base.OnSpellDashing(dashMetadata);
            // A zero-length dash is treated as 0 progress instead of dividing by zero.
            var percent = dashDistance == 0 ?  0 : dashMetadata.DashedDistance / dashDistance;
            currentHeight = MathParabola.Parabola(dashHeight, Mathf.Clamp01(percent));

            // Only the graphic child is raised; the owner's own position stays on the ground.
            Owner.GraphicHolder.localPosition = new Vector3(0, currentHeight, 0);
        }
        public override void OnSpellStopDashing(IDashMetadata dashMetadata)
        {
            Owner.Status.IgnoreStun.RemoveModifier(true);
            Owner.Status.IgnoreKnockBack.RemoveModifier(true);
            // Puts the graphic back on the ground before the landing effects.
            Owner.GraphicHolder.localPosition = new Vector3(0, 0, 0);
            
            PlayVfxs(groundImpactVfxs, Owner.Position, Quaternion.identity, Owner, null, castInfo.Target);
            LaunchProjectiles();
            
            base.OnSpellStopDashing(dashMetadata);
        }

        /// <summary>
        /// Returns false; in this class projectiles are launched from OnSpellStopDashing on
        /// landing.
        /// </summary>
        protected override bool CheckForLaunchProjectile()
        {
            return false;
        }

        protected override bool UseForcedDash()
        {
            return true;
        }
        
        public override async Task<ISpellProjectile> CreateProjectileAsync(IProjectileData data, float recoil = 0, int ricochetTime = 0)
        {
            // A missing or dead owner yields null and spawns nothing.
            if (Owner == null || Owner.IsDead)
                return null;

            var recoilToUse = recoil;
            // Rotates world forward by recoil degrees about up, not the owner's facing; a recoil
            // of 90 gives world +x.
            var startDirection = Quaternion.AngleAxis(recoil, Vector3.up) * Vector3.forward;
            var offsetPosition = GetProjectileOffsetPosition(startDirection, ArrayDataHelper.GetVector3(SpellData.ProjectileStartPositionOffset)
                , SpellData.OffsetByCastDirect);
            var initPosition = Owner.Position + offsetPosition;

            // Bullet speed and lifetime stat bonuses are added to the projectile data's own
            // values.
            var speedBonus = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_speed).Total;
            var lifetimeBonus = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_lifetime).Total;
            
            ICreateProjectileData projectileData = new CreateProjectileData
            {
                Data        = data,
                LifeTime    = data.LifeTime + lifetimeBonus,
                Speed       = data.Speed + speedBonus,
                TurnRate    = data.TurnRate
            };
            // The recoil is also passed to the spawn call.
            var projectile = await GameSpawnManager.Instance.CreateSpellProjectile(projectileData, initPosition.x
                , initPosition.y, initPosition.z, recoilToUse);
                
            projectile.CastInfo = castInfo;
            projectile.StartDirection = startDirection;
            projectile.Target = castInfo.Target;
            projectile.TargetPosition = castInfo.TargetPosition;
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
    }
}
