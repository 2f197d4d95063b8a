/*
 * Draws an arrow-shaped spell indicator. The mesh is scaled to the configured width and length,
 * the texture tiling is fitted to that size, and a shader value tracks the countdown from the base
 * class.
 */
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class ArrowSpellIndicatorVisualizer : SpellIndicatorVisualizer
    {
        [SerializeField]
        private MeshRenderer meshRenderer;

        [SerializeField]
        private Transform indicatorTransform;

        private Material shareMaterial;

        protected override void Awake()
        {
            base.Awake();

            shareMaterial = meshRenderer.material;
        }

        protected override void UpdateTiming(float currentTiming)
        {
            // currentTiming starts at Duration and falls to 0, so this writes 0 when the indicator
            // appears and 1 when it expires.
            shareMaterial.SetFloat("_Duration", 1 - currentTiming/Data.rangeIndicatorConfig.Duration);
        }

        public override void SetSize(TriggerSpellIndicatorEventData data)
        {
            var width = data.rangeIndicatorConfig.SizeX;
            var length = data.rangeIndicatorConfig.SizeY;

            meshRenderer.transform.localScale = new Vector3(width, length, 1);
            var material = meshRenderer.material;
            // Example: length 5 and width 1 give a Y scale of 2.5 and a Y offset of -1.5. A width
            // of 2 moves both by one, to 1.5 and -0.5, so the vertical tiling depends on both
            // sizes.
            var defaultTextureYScale = 2.5f*length/5;
            var defaultTextureYOffset = -1.5f*length/5 - (length - 5) *0.2f;
            var textureYScale = defaultTextureYScale - (width - 1);
            var textureYOffset = defaultTextureYOffset + (width - 1);
            material.mainTextureScale = new Vector2(1, textureYScale);
            material.mainTextureOffset = new Vector2(0, textureYOffset);
        }

        public override void SetColor(Color color)
        {
            shareMaterial.SetColor("_Color", color);
            shareMaterial.SetColor("_FlowColor", color);
        }
    }
}
