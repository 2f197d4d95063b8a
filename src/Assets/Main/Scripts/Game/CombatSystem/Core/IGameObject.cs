/*
 * Base contract for objects in a match: game ID and team, collider and move controllers, and calls
 * for moving, rotating, teleporting, enabling or locking movement and rotation, pool add and
 * remove hooks, and appearing at a given pose.
 */
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IGameObject : IGraphicObject
    {
        uint GameID { get; }
        string Name { get; set; }
        TeamId Team { get; }
        IColliderController ColliderController { get; }
        IMoveController MoveController { get; }
        bool ManualPoolRelease { get; set; }

        void SetGameID(uint id);
        void SetTeam(TeamId team);
        bool CanMove();
        bool CanRotate();
        /// <summary>
        /// Every move and rotate overload takes a force flag defaulting to false, and optionally a
        /// speed.
        /// </summary>
        void MoveDirection(Vector3 direction, bool force = false);
        void MoveDirection(Vector3 direction, float speed, bool force = false);
        void MoveToPosition(Vector3 position, bool force = false);
        void MoveToPosition(Vector3 position, float speed, bool force = false);
        void RotateTo(Vector3 angles, bool force = false);
        void RotateTo(Vector3 angles, float speed, bool force = false);
        void RotateTo(float x, float y, float z, float speed, bool force = false);
        /// <summary>
        /// RotateTo accepts angles either as a Vector3 or as three floats.
        /// </summary>
        void RotateTo(float x, float y, float z, bool force = false);
        /// <summary>
        /// SetRotation and TeleportTo take no speed or force flag, unlike RotateTo and
        /// MoveToPosition.
        /// </summary>
        void SetRotation(Vector3 angles);
        void TeleportTo(Vector3 position);
        void ActiveMovement(bool active);
        void StopMovement();
        void StartMovement();
        void ActiveRotation();
        void LockRotation();
        void OnAdded();
        /// <summary>
        /// The intermediate flag defaults to false.
        /// </summary>
        void OnRemoved(bool intermediate = false);
        void SetColliderRadius(float value);
        void Appear(Vector3 pos, Quaternion rotate);
        void SetObjectLayer(int layer);
    }
}
