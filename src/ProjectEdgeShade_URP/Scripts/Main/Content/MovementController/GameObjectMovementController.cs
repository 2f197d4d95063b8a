/*
 * Runs timed dashes and forced rotations for a unit, and leaves direct and path movement as empty
 * virtual methods for subclasses. DoDashingJob stores the dash callbacks and metadata, computes a
 * destination, applies the damage-ignore and layer changes, and sets MovementParameters. OnUpdate
 * then calls DashMove each frame until the dashed distance reaches its target, and WhenStopDashing
 * undoes the layer and modifier changes and fires the stop callback. RotationParameters is kept
 * only until its accumulated time reaches RotationParameters.Time. Clear drops both states without
 * running any stop logic.
 */
using CombatSystem.Core;
using ScriptableObjectArchitecture;
using UnityEngine;

namespace CombatSystem.GamePlay{
    public class GameObjectMovementController : MonoBehaviour, IMoveController, IUpdate
    {
        /// <summary>
        /// This is null when BaseGameObject is unset or does not implement IAttackableUnit, because
        /// the as cast yields null.
        /// </summary>
        public IAttackableUnit Unit {
            get{
                if(BaseGameObject == null) return null;
                return (BaseGameObject as IAttackableUnit);
            }
        }

        public virtual float CharacterRadius { get;}
        public IGameObject BaseGameObject { get; set; }
        public IForceMovementParameters MovementParameters { get; set; }
        public IForceRotationParameters RotationParameters { get; set; }

        // Const Distance calculate directions
        public const float POSITION_HEIGHT_RAYCAST_CHECK = 30f;
        public const float RAYCAST_MAX_DISTANCE = 40f;

        [SerializeField] protected LayerMaskVariable obstacleLayerMask;
        protected System.Action<IDashMetadata> onDashing;
        protected System.Action<IDashMetadata> onStopDashing;
        protected IDashMetadata dashMetaData;
        protected float currentForceRotationTime;

        public virtual int GetObstacleLayerMask(){
            return obstacleLayerMask.Value;
        }

        /// <summary>
        /// The dashed distance grows by speed times deltaTime and is clamped to the target
        /// distance. For example, with distance 5, speed 10 and deltaTime 0.1, it grows by 1 each
        /// frame. On the fifth frame Mathf.Min returns exactly 5, so the equality test holds, that
        /// frame still moves, and then the dash stops.
        /// </summary>
        public virtual void DashMove(float deltaTime)
        {
            dashMetaData.DashedDistance = Mathf.Min(MovementParameters.GetDistance(), dashMetaData.DashedDistance + deltaTime * MovementParameters.GetSpeed());
            if (dashMetaData.DashedDistance == MovementParameters.GetDistance())
            {
                    WhileDashing(deltaTime);
                WhenStopDashing();
                return;
            }
            WhileDashing(deltaTime);
        }

        /// <summary>
        /// The modifier is removed only when the dash added one, since Vulnerable mirrors
        /// DashVulnerable. The layer is reset to the configured default character layer, not to
        /// whatever layer the unit had before the dash.
        /// </summary>
        protected virtual void WhenStopDashing()
        {
            if(MovementParameters?.Vulnerable??false)
                Unit?.Status?.IgnoreDamage?.RemoveModifier();
            Unit.SetObjectLayer(SingletonScriptableObject<ScriptableObjectLayerConfig>.GetInstance().defaultCharacterLayer.LayerIndex);
            MovementParameters = null;
            onStopDashing?.Invoke(dashMetaData);
        }

        protected virtual void WhileDashing(float deltaTime)
        {
            // The direction is normalized and multiplied by deltaTime, and MoveDirection then
            // scales it by speed, so each frame moves speed times deltaTime whatever the
            // direction's length. In this class MoveDirection is empty, so the actual movement
            // depends on a subclass.
            MoveDirection(MovementParameters.GetDirection().normalized * deltaTime, MovementParameters.GetSpeed());
            if (MovementParameters.FaceToDirection)
            {
                RotateToAngle(new Vector3(0, GameHelper.Angle(MovementParameters.GetDirection()), 0));
            }
            onDashing?.Invoke(dashMetaData);
        }

        public virtual void DoDashingJob(IDashParameter parameter)
        {
            onDashing = parameter.OnDashing;
            onStopDashing = parameter.OnStopDashing;
            dashMetaData = parameter.DashMetaData;
            dashMetaData.CalculatedDistance = parameter.GetCalculatedDistance();
            // With UseCalculatedDistance, the distance is fixed at the value stored above.
            // Otherwise GetEstimateDistance is kept and called again by DashMove every frame.
            var getDistance = parameter.UseCalculatedDistance? () => dashMetaData.CalculatedDistance: parameter.GetEstimateDistance;
            float estimateDistance = getDistance();
            dashMetaData.Destination = Unit.Position + parameter.GetDirection() * estimateDistance;
            if(parameter.DashVulnerable)
                Unit?.Status?.IgnoreDamage?.AddModifier();


            Unit.SetObjectLayer(parameter.DashLayerIndex);
            parameter.OnStartDashing?.Invoke(parameter.DashMetaData);
            MovementParameters = new Content.ForceMovementParameter()
            {
                StartDashPosition = Unit.Position,
                GetDirection = parameter.GetDirection,
                GetDistance = getDistance,
                GetSpeed = parameter.GetSpeed,
                FaceToDirection = parameter.FaceToDirection,
                Vulnerable = parameter.DashVulnerable,
                DashColliding = parameter.DashColliding
            };

            // A near-zero distance ends the dash at once through StopDashing, which still restores
            // the layer and modifier set above and fires the stop callback.
            if (Mathf.Abs(estimateDistance) <= 0.001f)
            {
                StopDashing();
                return;
            }
        }

        public virtual void DoForceRotate(IForceRotationParameters parameters) { }
        public virtual void MoveDirection(Vector3 direction) { }
        public virtual void MoveDirection(Vector3 direction, float speed) { }
        public virtual void MoveToPosition(Vector3 position) { }
        public virtual void MoveToPosition(Vector3 position, float speed) { }
        public virtual void OnUpdate(float deltaTime) {
            if(MovementParameters != null) DashMove(deltaTime);
            if (RotationParameters != null)
            {
                // For example, with Time 0.5 and frames of 0.2, the timer reads 0.2, then 0.4,
                // then 0.5, and the rotation state is cleared on the third frame.
                currentForceRotationTime = Mathf.Min(RotationParameters.Time, currentForceRotationTime + deltaTime);
                if(currentForceRotationTime >= RotationParameters.Time)
                    RotationParameters = null;
            }
        }

        /// <summary>
        /// This moves the rotation a fraction of speed times Time.deltaTime toward the target each
        /// call. It uses the engine's frame time, not the deltaTime passed to OnUpdate.
        /// </summary>
        public virtual void RotateToAngle(Vector3 angles, float speed)
        {
            if (Unit != null)
                Unit.Rotation = Quaternion.Lerp(Unit.Rotation, Quaternion.Euler(angles.x, angles.y, angles.z), speed * Time.deltaTime);
        }

        public virtual void RotateToAngle(Vector3 angles)
        {
            if (Unit != null)
                Unit.Rotation = Quaternion.Euler(angles.x, angles.y, angles.z);
        }

        public virtual void RotateToAngle(float x, float y, float z) {
            if (Unit != null)
                Unit.Rotation = Quaternion.Euler(x, y, z);
        }

        public virtual void RotateToAngle(float x, float y, float z, float speed) {
            if (Unit != null)
                Unit.Rotation = Quaternion.Lerp(Unit.Rotation, Quaternion.Euler(x, y, z), speed * Time.deltaTime);
        }

        public virtual void SetPosition(float x, float y, float z)
        {
            SetPosition(new Vector3(x, y, z));
        }
        /// <summary>
        /// This writes the transform directly, without going through the CharacterController or the
        /// agent.
        /// </summary>
        public virtual void SetPosition(Vector3 position)
        {
            transform.position = position;
        }

        public virtual void SetRotation(Quaternion rotation) {
            if (Unit != null)
                Unit.Rotation = rotation;
        }

        public virtual void StartMovement()
        {
        }

        public virtual void StopDashing()
        {
            // The guard stops a second call from running the restore logic and callback again.
            if (MovementParameters == null) return;
            WhenStopDashing();
            MovementParameters = null;
        }

        public virtual void StopMovement()
        {
        }

        /// <summary>
        /// Unlike StopDashing, this does not restore the layer or the damage modifier and does not
        /// fire onStopDashing.
        /// </summary>
        public virtual void Clear()
        {
            RotationParameters = null;
            MovementParameters = null;
        }
    }
}
