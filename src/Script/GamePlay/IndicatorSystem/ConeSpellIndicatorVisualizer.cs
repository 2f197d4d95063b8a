/*
 * Turns the circle indicator into a cone: after the base sizing, the configured angle is passed to
 * the shader.
 */
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class ConeSpellIndicatorVisualizer : CircleSpellIndicatorVisualizer
    {
        public override void SetSize(TriggerSpellIndicatorEventData data)
        {
            base.SetSize(data);

            shareMaterial.SetFloat("_Angle", data.rangeIndicatorConfig.ConeAngle);
        }
    }
}
