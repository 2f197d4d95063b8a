/*
 * Shows a spell's range by scaling a mesh to the configured radius.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CombatSystem.GamePlay
{
    public class TargetIndicator : BaseSpellIndicator
    {
        [SerializeField]
        private MeshRenderer meshRenderer;

        public override void Visualize(Vector3 actorPosition, Vector2 direction)
        {
            base.Visualize(actorPosition, direction);
        }

        public override void SetIndicatorConfig(ISpellIndicatorConfig indicatorConfig)
        {
            // The radius is doubled to get a diameter, so a radius of 3 scales the mesh by 6 on
            // every axis.
            meshRenderer.transform.localScale = Vector3.one * indicatorConfig.RangeRadius * 2f;
        }
    }
}
