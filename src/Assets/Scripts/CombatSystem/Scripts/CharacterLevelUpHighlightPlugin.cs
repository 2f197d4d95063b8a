/*
 * Highlights a character by turning on a fresnel effect with a set color on its part materials
 * when attached, and turns it off when released. LoadData must run before attach for the
 * configured color to apply. The effect is set once, since the update does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CombatSystem.Core;
using CombatSystem.GamePlay;

namespace CombatSystem.Scripts
{
    public class CharacterLevelUpHighlightPlugin : IVfxHandlerPlugin
    {
        private IGraphicObject targetObject;

        private IEnumerable<Material> mainMaterials = Enumerable.Empty<Material>();

        /// <summary>
        /// Used when LoadData is never called. Color32 converts to Color by dividing each channel
        /// by 255, so 176 becomes about 0.69.
        /// </summary>
        private Color colorHighlight = new Color32(255,176, 0, 255);

        public void LoadData(IVfxData data)
        {
            // Convert.ToByte turns null into 0 and throws for values outside 0–255.
            byte highlight_color_r = Convert.ToByte(GameHelper.GetDataValueByName("highlight_color_r", data.AdditionalDatas));
            byte highlight_color_g = Convert.ToByte(GameHelper.GetDataValueByName("highlight_color_g", data.AdditionalDatas));
            byte highlight_color_b = Convert.ToByte(GameHelper.GetDataValueByName("highlight_color_b", data.AdditionalDatas));
            byte highlight_color_a = Convert.ToByte(GameHelper.GetDataValueByName("highlight_color_a", data.AdditionalDatas));

            this.colorHighlight = new Color32(highlight_color_r, highlight_color_g, highlight_color_b, highlight_color_a);
        }

        public void OnVfxAttachToObject(IVfxHandler vfxHandler, IGraphicObject actor, IGraphicObject target)
        {
            if (target == null)
            {
                return;
            }

            this.targetObject = target;

            // This query is deferred: Count() and each foreach re-run it, reading the parts and
            // their materials again.
            this.mainMaterials = target.GraphicPartManager.Parts.Values
                    .Where(part => part.Graphic != null)
                    .Select(part => part.Graphic.material);

            if (this.mainMaterials.Count() == 0)
            {
                return;
            }

            foreach (var mat in mainMaterials)
            {
                mat.SetInt("_Fresnel_Active", 1);
                mat.SetColor("_HighlightColor", colorHighlight);
            }

            // Only reached when at least one part material was found.
            if (target.GameObject.TryGetComponent<CharacterVisualEffectFeedBack>(out var characterVisualFeedback))
            {
                characterVisualFeedback.CancelHitEffect();
            }

        }

        public void OnVfxRelease(IVfxHandler vfxHandler)
        {
            // Stays empty if attach never ran or got a null target.
            if (this.mainMaterials.Count() == 0)
            {
                return;
            }

            foreach (var mat in mainMaterials)
            {
                mat.SetInt("_Fresnel_Active", 0);
                // Resets to white, because the color before the highlight is not stored.
                mat.SetColor("_HighlightColor", Color.white);
            }
        }

        public void OnVfxUpdate()
        {
        }
    }
}
