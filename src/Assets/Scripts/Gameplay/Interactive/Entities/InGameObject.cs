/*
 * Base for objects placed in the game world. It wraps a movement controller and a collider
 * controller, gates movement and rotation requests behind flags, and drives the running animation.
 * Update and FixedUpdate pass frame times to OnUpdate and OnFixedUpdate, and OnUpdate ticks the
 * move controller. When the unit's character data uses weapon animation, movement sets blend
 * values relative to the nearest opposing unit, and rotation faces that unit instead of the
 * requested yaw. That target is re-picked at most once per second, or at once when it dies.
 * Removal either returns the object to its pool immediately or sinks it for 3 seconds first,
 * destroying it when no pool is set.
 */
using DG.Tweening;
using CombatSystem.Content;
using CombatSystem.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    // An object inside the Game World
    public class InGameObject : GraphicObject, IGameObject
    {
        /// <summary>
        /// Both flags are reset to true by Init, so locks from an earlier pooled use do not carry
        /// over.
        /// </summary>
        private bool movementActive = true;
        private bool rotationActive = true;
        /// <summary>
        /// Throttle for target searches in Target(); cleared on a search and set again by a 1 s
        /// delayed call.
        /// </summary>
        private bool canChangeTarget = true;
        /// <summary>
        /// Animator float names for the directional movement blend written by
        /// ApplyAnimationMoveDirection.
        /// </summary>
        private static string moveXId = "move_x";
        private static string moveYId = "move_y";

        [field: SerializeField]
        public uint GameID { get; private set; }

        /// <summary>
        /// A static object never moves, whatever movementActive says.
        /// </summary>
        [SerializeField] protected bool isStaticObject = false;

        [SerializeField] GameObjectMovementController movementController;
        [SerializeField] BaseColliderController colliderController;

        public string Name { get => name; set => name = value; }
        public bool ManualPoolRelease { get; set; }
        public IMoveController MoveController => movementController;

        [field: SerializeField]
        public TeamId Team { get; protected set; }

        public IColliderController ColliderController => colliderController;
        /// <summary>
        /// Yields the default GameStates value when the controller or its states are missing.
        /// </summary>
        protected GameStates CurrentGameState => (GameController.Instance?.GameControllerStates?.CurrentStates).GetValueOrDefault();

        /// <summary>
        /// Cached target for weapon-animation units, refreshed only through Target().
        /// </summary>
        private IAttackableUnit curTarget;

        public override void Awake()
        {
            base.Awake();
            APIEventManager.Dispatcher.RegisterListener(EventID.GameStateChanged, OnGameStateChanged);
            APIEventManager.Dispatcher.RegisterListener(EventID.GameLevelCleared, OnGameLevelCleared);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            APIEventManager.Dispatcher.RemoveListener(EventID.GameStateChanged, OnGameStateChanged);
            APIEventManager.Dispatcher.RemoveListener(EventID.GameLevelCleared, OnGameLevelCleared);
            // Kills tweens targeted at this object, including the target-refresh delay, so its
            // callback does not run after destruction.
            DOTween.Kill(this);  
        }

        protected virtual void OnGameStateChanged(object e){}

        protected virtual void OnGameLevelCleared(object obj){ }


        protected virtual void Update()
        {
            OnUpdate(Time.deltaTime);
        }

        protected virtual void FixedUpdate()
        {
            OnFixedUpdate(Time.fixedDeltaTime);
        }

        public override void OnUpdate(float deltaTime)
        {
            MoveController?.OnUpdate(deltaTime);
        }

        public virtual void SetTeam(TeamId team)
        {
            Team = team;
        }
        
        /// <summary>
        /// All three must hold; a missing move controller also blocks movement.
        /// </summary>
        public virtual bool CanMove()
        {
            return !isStaticObject && movementActive && MoveController != null;
        }

        public virtual bool CanRotate()
        {
            return rotationActive;
        }

        public virtual void StopMovement()
        {
            PlayStopMoveAnimation();
            MoveController?.StopMovement();
        }

        protected virtual void PlayStopMoveAnimation()
        {
            AnimationController?.PauseBoolAnimation(AnimationStates.running.ToString(), 1);
        }

        public void StartMovement()
        {
            MoveController?.StartMovement();
        }

        /// <summary>
        /// force skips only the CanMove check; animation and the move call still run, and the
        /// controller is still null-checked.
        /// </summary>
        public virtual void MoveDirection(Vector3 direction, bool force = false)
        {
            if (!CanMove() && !force)
            {
                return;
            }

            ApplyAnimationMoveDirection(direction);
            PlayMoveAnimation();

            MoveController?.MoveDirection(direction);
        }

        public virtual void MoveDirection(Vector3 direction, float speed, bool force = false)
        {
            if (!CanMove() && !force)
            {
                return;
            }

            ApplyAnimationMoveDirection(direction);
            PlayMoveAnimation();

            MoveController?.MoveDirection(direction, speed);
        }

        protected virtual void PlayMoveAnimation()
        {
            AnimationController?.ResetTriggerAnimation(AnimationStates.hit.ToString());
            AnimationController?.PlayBoolAnimation(AnimationStates.running.ToString(), 1);
        }

        /// <summary>
        /// Only weapon-animation units get a blend. The signed angle from the target direction to
        /// the move direction becomes sin for move_x and cos for move_y. Moving straight at the
        /// target gives (0, 1). Moving 90 degrees clockwise from it, seen from above, gives (1, 0).
        /// </summary>
        protected virtual void ApplyAnimationMoveDirection(Vector3 moveDirection)
        {
            if (IsUseAnimWeapon())
            {
                var target = Target();

                if(target != null && !target.IsDead)
                {
                    float radAngle = Vector3.SignedAngle(target.Position - Position, moveDirection, Vector3.up) * Mathf.Deg2Rad;
                    float top = Mathf.Sin(radAngle);
                    float bottom = Mathf.Cos(radAngle);

                    float curTop = Animator.GetFloat(moveXId);
                    float curBottom = Animator.GetFloat(moveYId);

                    // Each call moves the blend 75% toward the new value, for example from 0
                    // toward 1 gives 0.75, which smooths sudden turns.
                    top = Mathf.Lerp(curTop, top, 0.75f);
                    bottom = Mathf.Lerp(curBottom, bottom, 0.75f);

                    AnimationController?.SetFloatAnimator(moveXId, top);
                    AnimationController?.SetFloatAnimator(moveYId, bottom);
                }
                else
                {
                    // With no living target, the blend snaps to straight forward.
                    AnimationController?.SetFloatAnimator("move_x", 0);
                    AnimationController?.SetFloatAnimator("move_y", 1);
                }
            }
        }

        public virtual void MoveToPosition(Vector3 position, bool force = false)
        {
            if (!CanMove() && !force)
            {
                return;
            }

            ApplyAnimationMoveDirection(position - Position);
            PlayMoveAnimation();

            MoveController?.MoveToPosition(position);
        }

        public void MoveToPosition(Vector3 position, float speed, bool force = false)
        {
            if (!CanMove() && !force)
            {
                return;
            }

            ApplyAnimationMoveDirection(position - Position);
            PlayMoveAnimation();

            MoveController?.MoveToPosition(position, speed);
        }

        /// <summary>
        /// For weapon-animation units with a living target, the requested yaw is replaced by the
        /// angle to that target while x and z are kept; the other RotateTo overloads do the same.
        /// </summary>
        public virtual void RotateTo(Vector3 angles, float speed, bool force = false)
        {
            if (!CanRotate() && !force)
            {
                return;
            }

            if (IsUseAnimWeapon())
            {
                var target = Target();

                if (target != null && !target.IsDead)
                {
                    Vector3 targetDirection = target.Position - Position;
                    angles.y = GameHelper.Angle(targetDirection);
                }
            }

            MoveController?.RotateToAngle(angles, speed);
        }

        public void RotateTo(float x, float y, float z, float speed, bool force = false)
        {
            if (!CanRotate() && !force)
            {
                return;
            }

            if (IsUseAnimWeapon())
            {
                var target = Target();

                if (target != null && !target.IsDead)
                {
                    y = GameHelper.Angle(target.Position - Position);
                }
            }

            MoveController?.RotateToAngle(x, y, z, speed);
        }

        public void RotateTo(float x, float y, float z, bool force = false)
        {
            if (!CanRotate() && !force)
            {
                return;
            }

            if (IsUseAnimWeapon())
            {
                var target = Target();

                if (target != null && !target.IsDead)
                {
                    y = GameHelper.Angle(target.Position - Position);
                }
            }

            MoveController?.RotateToAngle(x, y, z);
        }

        public virtual void RotateTo(Vector3 angles, bool force = false)
        {
            if (!CanRotate() && !force)
            {
                return;
            }

            if (IsUseAnimWeapon())
            {
                var target = Target();

                if (target != null && !target.IsDead)
                {
                    Vector3 targetDirection = target.Position - Position;
                    angles.y = GameHelper.Angle(targetDirection);
                }
            }

            MoveController?.RotateToAngle(angles);
        }

        /// <summary>
        /// False when the movement controller, its unit or the unit's character data is missing.
        /// </summary>
        bool IsUseAnimWeapon()
        {
            var data = movementController?.Unit?.CharData;

            if (data == null)
                return false; 

            return data.IsUseWeaponAnim;
        }

        /// <summary>
        /// A dead cached target is replaced at once, ignoring the throttle. Otherwise a new search
        /// runs only when canChangeTarget is set, which is then cleared and restored after 1 s by a
        /// tween tied to this object. Each search looks for the nearest opposite-team unit within
        /// 20 units, excluding this object's own unit, and may yield null.
        /// </summary>
        IAttackableUnit Target()
        {
            if(curTarget != null && curTarget.IsDead)
            {
                var parameter = new TargetFilterParameter()
                {
                    SourceUnit = movementController.Unit,
                    Filter = TargetFilter.OppositeTeam
                };

                curTarget = GameSpawnManager.Instance.GetNearestUnit
                    (
                        Position,
                        20f,
                        false,
                        parameter,
                        new() {movementController.Unit}
                    );
            }
            else if(canChangeTarget)
            {
                canChangeTarget = false;

                var parameter = new TargetFilterParameter()
                {
                    SourceUnit = movementController.Unit,
                    Filter = TargetFilter.OppositeTeam
                };

                curTarget = GameSpawnManager.Instance.GetNearestUnit
                    (
                        Position,
                        20f,
                        false,
                        parameter,
                        new() { movementController.Unit}
                    );

                DOVirtual.DelayedCall(1, () =>
                {
                    canChangeTarget = true;
                }).SetTarget(this);
            }

            return curTarget;
        }

        public virtual void ActiveMovement(bool active)
        {
            movementActive = active;
        }

        public void SetGameID(uint id)
        {
            GameID = id;
        }

        /// <summary>
        /// Links the movement controller back to this object.
        /// </summary>
        public virtual void OnAdded()
        {
            movementController.BaseGameObject = this;
        }
    
        /// <summary>
        /// Scale is reset so a reused object starts at full size. Release exceptions are logged and
        /// swallowed, and without a pool the object is destroyed instead.
        /// </summary>
        protected virtual void PoolRelease()
        {
            if (Pool != null)
            {
                try
                {
                    if (transform != null)
                    {
                        transform.localScale = Vector3.one;
                    }

                    Pool.ReleasePoolObject(this);
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }
            }
            else
            {
                Debug.Log("destroy obj " + name);
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// intermediate releases at once; otherwise the object sinks to y = -5 over 3 s and is
        /// released after the same 3 s.
        /// </summary>
        public virtual void OnRemoved(bool intermediate = false)
        {
            if (intermediate)
            {
                PoolRelease();
            }
            else
            {
                ShrinkToGround(3f);
                GameHelper.DelayAction(3, PoolRelease);
            }
        }

        protected virtual Tween ShrinkToGround(float time)
        {
           return transform.DOMoveY(-5, time);
        }
        
        /// <summary>
        /// The move controller is cleared only when the object is kept for reuse.
        /// </summary>
        public override void Release(bool shouldDestroy)
        {
            base.Release(shouldDestroy);

            if (shouldDestroy) 
                return;

            MoveController.Clear();
        }

        public virtual void LockRotation()
        {
            rotationActive = false;
        }

        public virtual void ActiveRotation()
        {
            rotationActive = true;
        }

        public virtual void TeleportTo(Vector3 position)
        {
            if (MoveController != null)
                MoveController.SetPosition(position);
        }

        public void SetRotation(Vector3 angles)
        {
            MoveController.RotateToAngle(angles);
        }
        
        public override IGameObject GetGameObject()
        {
            return this;
        }
        
        /// <summary>
        /// Movement and rotation are re-enabled on every Init so a pooled object starts unlocked.
        /// </summary>
        public override void Init(Vector3 position, Quaternion rotation, object additionalData)
        {
            base.Init(position, rotation, additionalData);
            
            movementActive = true;
            rotationActive = true;
        }
        
        public void SetColliderRadius(float value)
        {
            ColliderController?.SetColliderRadius(value);
        }

        public virtual void Appear(Vector3 pos, Quaternion rotate)
        {
            
        }

        public virtual void SetObjectLayer(int layer)
        {
            gameObject.layer = layer;
        }
    }
}
