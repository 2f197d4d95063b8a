/*
 * Runs a pooled spell projectile. The caller loads its data, which builds the physics collider,
 * then chooses a movement script and sets the lifetime, speed and the spell that fired it. Each
 * frame the script moves the projectile, and a lifetime countdown reports movement and expiry back
 * to that spell. Trigger and collision callbacks are also passed on to that spell. A dead
 * projectile stops updating, and on removal it waits the data's delay before going back to its
 * pool.
 */
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.Scripts;
using Helper;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class SpellProjectile : InGameObject, ISpellProjectile
    {
        #region METHODS
        public override void Init(Vector3 position, Quaternion rotation, object additionalData)
        {
            base.Init(position, rotation, additionalData);
            // Only the death flag is cleared here. Every other per-shot field depends on Release
            // having reset it, or on its initial value.
            isDied = false;
        }

        public override void Release(bool shouldDestroy)
        {
            base.Release(shouldDestroy);

            if (shouldDestroy) return;

            Data = null;
            CastInfo = null;

            StartDirection = default;
            Target = null;
            TargetPosition = StartPosition = default;

            ProjectileScript = null;
            OriginSpell = null;

            // -1 marks an unlimited lifetime for OnUpdate and IsAlive.
            lifeTime = -1;
            currentLifeTime = 0;
            UnitHitCount = 0;
            CollidedObjects.Clear();
            AllowHitSameTarget = false;

            // The Rigidbody and collider are added at runtime by CreateProjectileCollider, so they
            // are destroyed here and built again from the next data.
            if (rigBody) Destroy(rigBody);
            if (colliderComponent) Destroy(colliderComponent);
        }

        public void LoadProjectileScript(string scriptName, SpellProjectileFlyType flyType)
        {
            // A blank name picks a built-in movement script by fly type. Any other fly type leaves
            // ProjectileScript unchanged, which is null after Release.
            if (string.IsNullOrEmpty(scriptName) ||
                string.IsNullOrWhiteSpace(scriptName))
            {
                switch (flyType)
                {
                    case SpellProjectileFlyType.OnDirection:
                        ProjectileScript = new OnDirectionFlyProjectile(this);
                        return;
                    case SpellProjectileFlyType.FollowTarget:
                        ProjectileScript = new FollowTargetProjectile(this);
                        return;
                    case SpellProjectileFlyType.ToDestination:
                        ProjectileScript = new ToDestinationProjectile(this);
                        return;
                }

                return;
            }

            // The script is created by name; the cast throws when the returned object is not a
            // ProjectileScript.
            ProjectileScript = (ProjectileScript)ProjectileCreator.CreateProjectileScript(scriptName, this);
        }

        public void LoadData(IProjectileData data)
        {
            Data = data;

            // Only a projectile that can bounce and cannot pierce walls gets a non-trigger
            // collider, so it gets collision callbacks instead of trigger callbacks.
            CreateProjectileCollider(
                ProjectileDataHelper.GetProjectileColliderData(data),
                !data.CanBounce || data.CanPierceWall);
        }

        public override void SetModel(GameObject model)
        {
            base.SetModel(model);
            // LoadData must come before SetModel, because the model offset is read from
            // Data.PositionOffset.
            CurrentModel.transform.localPosition =
                ArrayDataHelper.GetVector3(Data.PositionOffset);
        }


        public void CreateProjectileCollider(IProjectileColliderData data, bool useTrigger = true)
        {
            if (data.ColliderType == ProjectileColliderType.None)
                return;


            // An existing Rigidbody is reused. It has no gravity and FreezeAll is set, so physics
            // never moves it; it only lets the collider raise callbacks.
            if (!rigBody)  rigBody = colliderHolder.AddComponent<Rigidbody>();
            rigBody.useGravity = false;
            rigBody.interpolation = RigidbodyInterpolation.None;
            rigBody.collisionDetectionMode = CollisionDetectionMode.Continuous;
            rigBody.constraints = RigidbodyConstraints.FreezeAll;


            switch (data.ColliderType)
            {
                case ProjectileColliderType.Box:

                    colliderComponent = colliderHolder.AddComponent<BoxCollider>();
                    ((BoxCollider)colliderComponent).size = ArrayDataHelper.GetVector3(data.BoxSize);
                    ((BoxCollider)colliderComponent).center = ArrayDataHelper.GetVector3(data.CenterOffset);

                    break;

                case ProjectileColliderType.Sphere:

                    colliderComponent = colliderHolder.AddComponent<SphereCollider>();
                    ((SphereCollider)colliderComponent).radius = data.SphereRadius;
                    ((SphereCollider)colliderComponent).center = ArrayDataHelper.GetVector3(data.CenterOffset);

                    break;
            }

            colliderComponent.isTrigger = useTrigger;
        }

        public override void OnUpdate(float deltaTime)
        {
            if (isDied) return;

            ProjectileScript?.OnUpdate(deltaTime);

            // With an unlimited lifetime, neither the move callback nor expiry runs. Otherwise the
            // spell is told about each frame's movement, and once the countdown drops below zero
            // it gets the destination call with false before the projectile is marked dead.
            if (LifeTime != -1)
            {
                currentLifeTime -= deltaTime;

                OriginSpell.OnSpellProjectileMove(this);

                if (currentLifeTime < 0)
                {
                    OriginSpell.OnSpellProjectileReachedDestination(false, this);
                    SetDie();
                }
            }
        }

        public override void OnFixedUpdate(float deltaTime)
        {
            ProjectileScript?.OnFixedUpdate(deltaTime);
        }

        public override void MoveDirection(Vector3 direction, bool force = false)
        {
            base.MoveDirection(direction, Speed, force);
        }

        public override void RotateTo(Vector3 angles, bool force = false)
        {
            base.RotateTo(angles, TurnRate, force);
        }

        public bool IsAlive()
        {
            // Example: LifeTime 2 with 0.5 left counts as alive, and LifeTime -1 stays alive until
            // SetDie.
            return ((currentLifeTime > 0 && LifeTime != -1) || LifeTime == -1) && !isDied;
        }

        public void SetDie()
        {
            isDied = true;
            ProjectileScript?.OnProjectileSetDie();
        }

        public override void OnRemoved(bool intermediate = false)
        {
            if (intermediate)
            {
                base.OnRemoved(intermediate);
                return;
            }

            // Without data the delay is 0. A projectile that has no pool is destroyed instead.
            GameHelper.DelayAction(Data?.DelayDeadTime ?? 0,
                () =>
                {
                    if (Pool != null) Pool.ReleasePoolObject(this);
                    else Destroy(gameObject);
                }, true);
        }


        public override void TriggerEnterWith(ICollisionDetector detector)
        {
            OriginSpell?.OnSpellProjectileTriggerHit(detector, this);
        }

        public override void TriggerStayWith(ICollisionDetector detector)
        {
            OriginSpell?.OnSpellProjectileTriggerHitStay(detector, this);
        }

        public override void TriggerExitWith(ICollisionDetector detector)
        {
            OriginSpell?.OnSpellProjectileTriggerHitExit(detector, this);
        }

        public override void CollisionEnterWith(ICollisionDetector detector, Collision other)
        {
            OriginSpell?.OnSpellProjectileCollideHit(detector, other, this);
        }

        public override void CollisionStayWith(ICollisionDetector detector, Collision other)
        {
            OriginSpell?.OnSpellProjectileCollideHitStay(detector, other, this);
        }

        public override void CollisionExitWith(ICollisionDetector detector, Collision other)
        {
            OriginSpell?.OnSpellProjectileCollideHitExit(detector, other, this);
        }
        #endregion

        #region PROPERTIES
        public IProjectileData Data { get; private set; }

        public float LifeTime
        {
            get => lifeTime;
            // Setting LifeTime also restarts the countdown, so it has to be set for each shot.
            set => lifeTime = currentLifeTime = value;
        }
        public float CurrentLifeTime => currentLifeTime;
        public float Speed { get; set; }
        public float TurnRate { get; set; }
        public Vector3 StartDirection { get; set; }
        public IAttackableUnit Target { get; set; }
        public Vector3 TargetPosition { get; set; }
        public Vector3 StartPosition { get; set; }

        /// <summary>
        /// Cleared on Release, along with UnitHitCount and AllowHitSameTarget. Speed, TurnRate, the
        /// bounce and wall flags and the other counters keep their last values.
        /// </summary>
        public List<IGameObject> CollidedObjects { get; private set; } = new();

        public IProjectileScript ProjectileScript { get; set; }
        public ISpell OriginSpell { get; set; }
        public ICastInfo CastInfo { get; set; }

        public bool AllowHitSameTarget { get; set; }
        public bool AllowBounce { get; set; }
        public bool AllowPierceWall { get; set; }
        public int WallThroughTime { get; set; }
        public int BounceTime { get; set; }
        public int UnitHitCount { get; set; }
        public int RicochetTime { get; set; }
        #endregion

        #region FIELDS
        [SerializeField] private GameObject colliderHolder;
        [SerializeField] private Rigidbody rigBody;
        private Collider colliderComponent;

        private float lifeTime = -1f;
        private float currentLifeTime;

        private bool isDied;
        #endregion
    }
}
