/*
 * Moves this object toward a target transform in whichever Unity update callback is selected, and
 * keeps it inside an active zone taken from the loaded camera settings. Nothing moves until
 * LoadSettings supplies settings, and the update methods return early before that. Offset and
 * rotation go on the child cameras holder, so following only changes the root position.
 */
using Cysharp.Threading.Tasks;
using CombatSystem.Core;
using Helper;
using Helper.Singleton;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class CameraController : MonoBehaviour, ICameraController
    {
        public enum UpdateType
        {
            Update, LateUpdate, FixedUpdate
        }

        /// <summary>
        /// The first instance to reach Awake claims this; OnDestroy clears it no matter which
        /// instance is destroyed.
        /// </summary>
        public static CameraController Instance { get; private set; }

        [SerializeField]
        private UpdateType updateType;

        [SerializeField]
        private Camera mainCamera;
        public Camera MainCamera => mainCamera;

        [SerializeField]
        private Transform camerasHolder;
        [SerializeField]
        private float smoothSpeed = 10f;
        public float SmoothSpeed
        {
            get => smoothSpeed;
            set => smoothSpeed = value;
        }

        public ICameraSettings CurrentSettings { get; private set; }

        [SerializeField]
        private Vector3 activeZonePosition;

        [SerializeField]
        private Transform target;

        /// <summary>
        /// Scratch value reused each frame while the new position is computed.
        /// </summary>
        private Vector3 cameraPosition;

        void Awake() {
            if (Instance == null) {
                Instance = this;
            }
        }

        void OnDestroy() {
            Instance = null;
        }

        void Update()
        {
            if (updateType == UpdateType.Update) {
                if (CurrentSettings == null) {
                    return;
                }
                FollowTarget(target, Time.deltaTime);
            }
        }

        void LateUpdate()
        {
            if (updateType == UpdateType.LateUpdate) {
                if (CurrentSettings == null) {
                    return;
                }
                // LateUpdate steps by smoothDeltaTime, so spikes in frame time move the camera
                // less abruptly.
                FollowTarget(target, Time.smoothDeltaTime);
            }
        }

        void FixedUpdate()
        {
            if (updateType == UpdateType.FixedUpdate) {
                if (CurrentSettings == null) {
                    return;
                }
                FollowTarget(target, Time.fixedDeltaTime);
            }
        }

        public void SetTarget(Transform target) {
            this.target = target;
        }

        public void StopFollowingTarget() {
            target = null;
        }

        public void FollowTarget(Transform target, float time)
        {
            if (target == null) {
                return;
            }
            // Vector3.Lerp clamps the factor to 0..1. With speed 10 and a step of 0.02 the camera
            // covers 20% of the remaining distance per step, and a factor of 1 or more snaps it
            // onto the target.
            cameraPosition = Vector3.Lerp(this.transform.position, target.position, SmoothSpeed * time);

            // A width of -1 turns off clamping on X. Otherwise, with the zone centred at x=5 and
            // width 4, X is held between 3 and 7.
            if (CurrentSettings.ActiveZoneWidth != -1) {
                cameraPosition.x = Mathf.Clamp(cameraPosition.x, activeZonePosition.x - CurrentSettings.ActiveZoneWidth / 2f,
                                                                activeZonePosition.x + CurrentSettings.ActiveZoneWidth / 2f);
            }
            // Height limits world Z, because the zone lies on the ground plane.
            if (CurrentSettings.ActiveZoneHeight != -1) {
                cameraPosition.z = Mathf.Clamp(cameraPosition.z, activeZonePosition.z - CurrentSettings.ActiveZoneHeight / 2f,
                                                                 activeZonePosition.z + CurrentSettings.ActiveZoneHeight / 2f);
            }
            // Pinning to the zone centre runs after clamping and overrides it; a zone coordinate
            // of -1 leaves that axis free.
            if (CurrentSettings.FixedHorizontal && activeZonePosition.x != -1) {
                cameraPosition.x = activeZonePosition.x;
            }
            if (CurrentSettings.FixedVertical && activeZonePosition.z != -1) {
                cameraPosition.z = activeZonePosition.z;
            }

            this.transform.position = cameraPosition;
        }

        /// <summary>
        /// Must be called before the camera follows anything. It also sets the field of view on the
        /// game camera owned by CameraMgr.
        /// </summary>
        public void LoadSettings(ICameraSettings settings)
        {
            CurrentSettings = settings;
            activeZonePosition = CameraDataHelper.GetActiveZonePosition(settings);
            SetCameraOffset(CameraDataHelper.GetCameraOffset(settings));
            SetCameraRotation(CameraDataHelper.GetCameraRotation(settings));
            SetSmoothSpeed(settings.SmoothSpeed);
            Singleton<CameraMgr>.Instance.GetCamera(CameraMgr.CameraType.GameCamera).fieldOfView = settings.FieldOfView;
        }

        public void SetSmoothSpeed(float value)
        {
            SmoothSpeed = value;
        }

        public void SetCameraOffset(Vector3 offset) {
            camerasHolder.transform.localPosition = offset;
        }

        public void SetCameraRotation(Quaternion rotation) {
            camerasHolder.transform.localRotation = rotation;
        }

        /// <summary>
        /// Shows the active zone in the Scene view as a wire box one unit tall.
        /// </summary>
        private void OnDrawGizmos() {
            if (CurrentSettings != null) {
                Gizmos.color = Color.black;
                Gizmos.DrawWireCube(activeZonePosition, new Vector3(CurrentSettings.ActiveZoneWidth, 1f, CurrentSettings.ActiveZoneHeight));
            }
        }
    }
}
