/*
 * Draws a rectangular spell indicator. The mesh is scaled to the configured size, and each frame
 * the shader gets two opposite values from the base class timer.
 */
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class RectSpellIndicatorVisualizer : SpellIndicatorVisualizer
    {
        [SerializeField]
        protected MeshRenderer meshRenderer;
        [SerializeField]
        protected Transform indicatorTransform;

        protected Material shareMaterial;

        private float duration;

        protected override void Awake()
        {
            base.Awake();

            shareMaterial = meshRenderer.material;
        }

        protected override void UpdateTiming(float currentTiming)
        {
            // duration is the fraction of time left, from 1 at the start to 0 at expiry. _Duration
            // therefore rises from 0 to 1 while _FlowFade falls from 1 to 0.
            duration = currentTiming / Data.rangeIndicatorConfig.Duration;
            shareMaterial.SetFloat("_Duration", 1 - duration);
            shareMaterial.SetFloat("_FlowFade", duration);
        }

        public override void SetColor(Color color)
        {
            shareMaterial.SetColor("_Color", color);
            shareMaterial.SetColor("_FlowColor", color);
        }

        public override void SetSize(TriggerSpellIndicatorEventData data)
        {
            // The two-argument Vector3 constructor sets z to 0.
            meshRenderer.transform.localScale =
                new Vector3(
                    data.rangeIndicatorConfig.SizeX,
                    data.rangeIndicatorConfig.SizeY);
        }
    }
}
