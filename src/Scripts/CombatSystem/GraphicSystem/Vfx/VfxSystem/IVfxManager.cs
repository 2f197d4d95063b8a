/*
 * Spawns effects by VFX ID at a position and rotation, with optional actor, projectile and attach
 * objects and an optional lifetime override.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IVfxManager
    {
        /// <summary>
        /// Returns nothing to the caller; VisualizeAVfx below returns the handler when the caller
        /// needs it.
        /// </summary>
        void VisualizeVfx(int vfxID, Vector3 position, Quaternion rotation, IGraphicObject actor = null, IGraphicObject projectile = null, IGraphicObject attachObject = null, float? overrideLifeTime = null);
        Task<IVfxHandler> VisualizeAVfx(int vfxID, Vector3 position, Quaternion rotation, IGraphicObject actor = null, IGraphicObject projectile = null,IGraphicObject attachObject = null, float? overrideLifeTime = null);

    }
}
