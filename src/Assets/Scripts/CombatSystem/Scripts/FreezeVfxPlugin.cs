/*
 * Drives a freeze shader flag on the target's part materials. Attaching captures the materials,
 * each update sets _Freeze_Active to 1, and release sets it back to 0.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CombatSystem.Core;

namespace CombatSystem.Scripts
{
    public class FreezeVfxPlugin : IVfxHandlerPlugin
    {
        /// <summary>
        /// Stays empty until a non-null target attaches, so update and release before that do
        /// nothing.
        /// </summary>
        private IEnumerable<Material> mainMaterials = Enumerable.Empty<Material>();

        public void LoadData(IVfxData data)
        {
        }

        public void OnVfxUpdate()
        {
            foreach (var mat in mainMaterials)
            {
                mat.SetInt("_Freeze_Active", 1);
            }
        }

        public void OnVfxAttachToObject(IVfxHandler vfxHandler, IGraphicObject actor, IGraphicObject target)
        {
            if (target == null)
            {
                return;
            }

            // This query is deferred, so every foreach re-reads the parts and their materials.
            // Parts whose Graphic is null or destroyed are skipped.
            mainMaterials = target.GraphicPartManager.Parts.Values.Where(part => part.Graphic)
                                                                  .Select(part => part.Graphic.material);
        }

        public void OnVfxRelease(IVfxHandler vfxHandler)
        {
            foreach (var mat in mainMaterials)
            {
                mat.SetInt("_Freeze_Active", 0);
            }
        }
    }
}
