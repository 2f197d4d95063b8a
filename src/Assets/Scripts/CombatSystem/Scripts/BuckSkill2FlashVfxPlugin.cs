/*
 * Hooks a ShurikenBakedMeshEmitter on the effect model to the target's body mesh when the effect
 * attaches to a target. Loading, release and update do nothing.
 */
using UnityEngine;
using CombatSystem.Core;

namespace CombatSystem.Scripts
{
    public class BuckSkill2FlashVfxPlugin : IVfxHandlerPlugin
    {
        private ShurikenBakedMeshEmitter meshEmitter;

        public void LoadData(IVfxData data)
        {

        }

        public void OnVfxAttachToObject(IVfxHandler vfxHandler, IGraphicObject actor, IGraphicObject target)
        {
            if (vfxHandler.CurrentModel.TryGetComponent<ShurikenBakedMeshEmitter>(out meshEmitter))
            {
                // The as cast leaves skin null when the Body part is not a SkinnedMeshRenderer.
                meshEmitter.skin = target.GraphicPartManager.GetGraphicPart(ExternalGraphicParts.Body.ToString()) as SkinnedMeshRenderer;
            }
        }

        public void OnVfxRelease(IVfxHandler vfxHandler)
        {

        }

        public void OnVfxUpdate()
        {
        }
    }
}
