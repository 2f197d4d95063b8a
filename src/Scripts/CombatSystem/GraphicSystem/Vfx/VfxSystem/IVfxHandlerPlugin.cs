/*
 * Extension hooks for a VFX handler, exposed as IVfxHandler.HandlerPlugin, for data load, attach,
 * release and update.
 */
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IVfxHandlerPlugin
    {
        void LoadData(IVfxData data);
        void OnVfxAttachToObject(IVfxHandler vfxHandler, IGraphicObject actor, IGraphicObject target);
        void OnVfxRelease(IVfxHandler vfxHandler);
        void OnVfxUpdate();
    }
}
