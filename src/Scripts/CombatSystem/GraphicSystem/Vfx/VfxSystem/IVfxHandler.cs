/*
 * Runtime instance of a visual effect. It is a game and graphic object that implements IUpdate and
 * IFixedUpdate, is loaded from IVfxData with an optional lifetime override, is attached to actor
 * and target objects, and is ended through SetDie or StopVisualize.
 */
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IVfxHandler : IGameObject, IGraphicObject, IUpdate, IFixedUpdate
    {
        IGraphicObject AttachedObject { get; }
        IVfxData VfxData { get; }
        IVfxHandlerPlugin HandlerPlugin { get; }
        float LifeTime { get; }
        float CurrentLifeTime { get; }

        bool IsAlive();
        /// <summary>
        /// overrideLifeTime is nullable, so callers can leave it out and rely on the data.
        /// </summary>
        void LoadVfxData(IVfxData vfxData, float? overrideLifeTime = null);
        void SetDie();
        void AttachToObject(IGraphicObject actor, IGraphicObject target);
        void StopVisualize();
    }
}
