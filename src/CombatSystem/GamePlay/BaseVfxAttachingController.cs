/*
 * Keeps the VFX handlers attached to this object so they can be released together.
 * ClearAttachingVfx empties the list and releases only the handlers whose data asks to stop when
 * the attached object is removed.
 */
using CombatSystem.Core;
using System.Collections.Generic;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    /// <summary>
    /// Handle VFX should be attach to a GameObject.
    /// </summary> 
    public class BaseVfxAttachingController : MonoBehaviour, IVfxAttachController
    {
        [SerializeField] private List<VfxHandler> vfxHandlers = new List<VfxHandler>();

       
        public void AddAttachingVfx(IVfxHandler vfxHandler, IVfxData vfxData)
        {
            // The as-cast stores null for a handler that is not a VfxHandler; vfxData is not used.
            vfxHandlers.Add(vfxHandler as VfxHandler);
        }

        public void ClearAttachingVfx()
        {
            // The loop walks a copy, so the list is already empty while handlers are released, and
            // any change to the list during release cannot break the loop.
            List<VfxHandler> temps = new List<VfxHandler>(vfxHandlers);
            vfxHandlers.Clear();
            foreach (VfxHandler vfxHandler in temps)
            {
                if (vfxHandler != null && vfxHandler.VfxData != null && vfxHandler.VfxData.StopVisualizeWhenAttachObjectRemove)
                {
                    vfxHandler.Release(false);
                }
            }
            temps.Clear();
        }
    }
}
