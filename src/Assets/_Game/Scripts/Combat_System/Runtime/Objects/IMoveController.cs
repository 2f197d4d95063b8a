using UnityEngine;

namespace CombatSystem.Core
{
    public interface IMoveController : IUpdate
    {
        IGameObject BaseGameObject { get; set; }

        IForceMovementParameters MovementParameters { get; set; }

        IForceRotationParameters RotationParameters { get; set; }

        float CharacterRadius { get; }

        /// <summary>
        /// get avoic obstacle layer mask
        /// </summary>
        /// <returns> int mask </returns>
        int GetObstacleLayerMask();

        void MoveDirection(Vector3 direction);
        void MoveToPosition(Vector3 position);
        void MoveDirection(Vector3 direction, float speed);
        void MoveToPosition(Vector3 position, float speed);

        void RotateToAngle(Vector3 angle, float speed);
        void RotateToAngle(Vector3 angle);
        void RotateToAngle(float x, float y, float z);
        void RotateToAngle(float x, float y, float z, float speed);

        void StopDashing();
        void DashMove(float deltaTime);
        void DoDashingJob(IDashParameter parameters);

        void DoForceRotate(IForceRotationParameters parameters);

        /// <summary>
        /// Set the position of the object inside the map (as NavMesh when using OSM)
        /// x, y, z axis
        /// </summary>
        void SetPosition(float x, float y, float z);
        void SetPosition(Vector3 position);
        void SetRotation(Quaternion rotation);

        void StopMovement();

        void StartMovement();

        void Clear();
    }

}
