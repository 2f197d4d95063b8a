using UnityEngine;

namespace CombatSystem.Core
{
    public interface IObstacle : IGameObject, IGraphicObject, IUpdate, IFixedUpdate
    {
        /// <summary>
        /// Indicate this obstacle is walkable
        /// </summary>
        bool Walkable { get; }
        /// <summary>
        /// Indicate this is wall which cannot go through
        /// </summary>
        bool PreventBulletGoThrough { get; }
        /// <summary>
        /// Indicate this obstacle is wall which cannot go through when dashing
        /// </summary>
        bool PreventDashThrough { get; }


        /// <summary>
        ///  Box collider size
        /// </summary>
        Vector3 BoxColliderSize { get; }

        /// <summary>
        /// Box collider center
        /// </summary>
        Vector3 BoxColliderCenter { get; }

    }
}
