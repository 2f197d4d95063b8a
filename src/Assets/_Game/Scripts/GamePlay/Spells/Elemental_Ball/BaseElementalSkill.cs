/*
 * A passive spell that keeps one projectile, the ball, at its owner and fires further projectiles
 * from it on a fixed tick while the game is running. The constructor starts creating the ball and
 * subscribes to the character-death event, so that the owner's death disables the spell and
 * removes the ball. LoadAdditionalData reads the ball's projectile data id and a detection angle
 * from the spell data. Each ReadyUpdate calls Execute once every tickRate seconds.
 * CreateProjectileAsync spawns each shot at GetActorPosition, turned by the ball's rotation plus
 * recoil, and FindNearestTarget limits targets to a cone of detectAngle around the owner's facing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class BaseElementalSkill : PassiveSpell
    {
        protected IProjectileData ballData;
        protected ISpellProjectile ball;
        protected int ballProjectileDataID;
        /// <summary>
        /// Cone angle read from the "detect_angle" entry and passed to the targeting query in
        /// FindNearestTarget.
        /// </summary>
        protected int detectAngle;
        /// <summary>
        /// Seconds left before the next Execute; it starts at 0, so the first ready update fires at
        /// once.
        /// </summary>
        protected float currentTick;
        //tick rate of the ball
        protected float tickRate = 0.25f;

        public BaseElementalSkill(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
            // Returns a Task that is not awaited, so the ball may not exist yet when the
            // constructor returns.
            InitializeBalls();
            APIEventManager.Dispatcher.RegisterListener(EventID.CharacterDie, OnHeroRevived);
        }

        ~BaseElementalSkill()
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.CharacterDie, OnHeroRevived); ;
        }

        private void OnHeroRevived(object obj)
        {
            var param = obj as ICharacterDieParameter;
            // Deaths of any other unit are ignored; only the owner's death disables the spell.
            if (param.Victim != Owner)
                return;

            Disable();
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            ballProjectileDataID = Convert.ToInt32(GameHelper.GetDataValueByName("ball_obs_lv_1", data.AdditionalDatas));
            detectAngle = Convert.ToInt32(GameHelper.GetDataValueByName("detect_angle", data.AdditionalDatas));
            ballData = ContentManager.Instance.GetProjectileData(ballProjectileDataID);
        }

        public override void Disable()
        {
            Debug.Log("Remove ball");
            GameSpawnManager.Instance.RemoveObject(ball, true);
            // Clearing the reference lets a later InitializeBalls pass its null check and create a
            // new ball.
            ball = null;

            base.Disable();
        }

        protected virtual async Task InitializeBalls()
        {
            // Guards against creating a second ball while one already exists.
            if (ball is not null) return;
            ball = await CreateBallAsync(ballData);
            ball.Position = Owner.Position;
            ball.ManualPoolRelease = true;
        }

        public async Task<ISpellProjectile> CreateBallAsync(IProjectileData data, float recoil = 0)
        {
            var initPosition = Owner.Position;
            float initRotation = 0;
            var bulletSpeedBoost = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_speed);
            var bulletLifetimeBoost = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_lifetime);
            // Speed and lifetime add the owner's boost totals to the data values, e.g. data speed
            // 5 plus a boost total of 2 gives 7.
            var bullet = await GameSpawnManager.Instance.CreateSpellProjectile(new CombatSystem.Content.CreateProjectileData
            {
                Data = data,
                LifeTime = data.LifeTime + bulletLifetimeBoost.Total,
                Speed = data.Speed + bulletSpeedBoost.Total,
                TurnRate = data.TurnRate,
            }, initPosition.x, initPosition.y, initPosition.z, initRotation);
            bullet.Name = SpellData.Name;
            bullet.OriginSpell = this;
            // The ball targets its own owner, unlike the shots, which take their target from
            // castInfo.
            bullet.Target = Owner;
            bullet.AllowHitSameTarget = data.AllowHitSameTarget;
            bullet.AllowBounce = data.CanBounce;
            bullet.AllowPierceWall = data.CanPierceWall;
            bullet.LoadProjectileScript(data.ProjectileScript, data.FlyType);
            return bullet;
        }

        protected override void ReadyUpdate(float deltaTime)
        {
            if (!Enabled)
                return;

            if (GameController.Instance.GameControllerStates.CurrentStates != GameStates.Running)
                return;

            DetectAndShootEnemy();
        }

        protected virtual void DetectAndShootEnemy()
        {
            if (currentTick <= 0)
            {
                Execute(null, Vector3.zero);
                currentTick = tickRate;
            }
            // Counts down by Time.deltaTime, not by the deltaTime parameter; with tickRate 0.25 at
            // 60 frames per second, Execute runs about every 15 frames.
            currentTick -= Time.deltaTime;
        }

        protected override void SetCurrentOwnerSpell() { }

        public override Vector3 GetActorPosition()
        {
            if (ball == null)
            {
                // Before the ball exists, shots start at the owner's position plus the configured
                // PositionOffset.
                return Owner.Position + Helper.ArrayDataHelper.GetVector3(ballData.PositionOffset);
            }
            else
            {
                // Adds the model's local offset so that shots leave from the visible ball rather
                // than from its root.
                return ball.Position + ball.CurrentModel.transform.localPosition;
            }
        }

        public override async Task<ISpellProjectile> CreateProjectileAsync(IProjectileData data, float recoil = 0, int ricochetTime = 0)
        {
            var initPosition = GetActorPosition();
            // Shot yaw is the ball's yaw plus recoil, e.g. a ball at 90° with a recoil of 10 gives
            // 100°; without a ball, it is 0.
            float initRotation = ball == null ? 0 : ball.Rotation.eulerAngles.y + recoil;
            var bulletSpeedBoost = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_speed);
            var bulletLifetimeBoost = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_lifetime);
            
            var bullet = await GameSpawnManager.Instance.CreateSpellProjectile(new CombatSystem.Content.CreateProjectileData
            {
                Data = data,
                LifeTime = data.LifeTime + bulletLifetimeBoost.Total,
                Speed = data.Speed + bulletSpeedBoost.Total,
                TurnRate = data.TurnRate,
            }, initPosition.x, initPosition.y, initPosition.z, initRotation);
            bullet.CastInfo = castInfo;
            // Turns the cast direction by recoil degrees around the up axis, matching the yaw
            // offset used for the spawn rotation.
            bullet.StartDirection = Quaternion.AngleAxis(recoil, Vector3.up) * castInfo.CastDirection.normalized;
            bullet.Target = castInfo.Target;
            bullet.TargetPosition = castInfo.TargetPosition;
            bullet.StartPosition = initPosition;
            bullet.OriginSpell = this;
            bullet.AllowHitSameTarget = data.AllowHitSameTarget;
            bullet.AllowBounce = data.CanBounce;
            bullet.AllowPierceWall = data.CanPierceWall;
            bullet.LoadProjectileScript(data.ProjectileScript, data.FlyType);
            if (Helper.SpellHelper.HasLaunchVfxIds(this))
                PlayVfxs(SpellData.LaunchProjectileVfxIDs, initPosition, Quaternion.identity, ball, null, castInfo.Target);
            if (Helper.SpellHelper.HasLaunchSfxId(SpellData))
                PlaySfx(SpellData.LaunchProjectileSfxID, initPosition);
            return bullet;
        }

        public override IAttackableUnit FindNearestTarget(Vector3 position, float range, bool useRaycast, TargetFilter filter, List<IGameObject> exceptions = null)
        {
            return FindNearestTarget(position, filter, range, useRaycast, Owner.FaceDirection, detectAngle, exceptions);
        }

    }
}
