/*
 * Places, scales and sets the material of a sky box mesh around a map.
 */
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class MapSkyBoxHandler : MonoBehaviour
    {
        [SerializeField] MeshRenderer skyBoxRenderer;
        [SerializeField] Vector3 positionOffset;

        public void ApplySkyBoxMaterial(Material material)
        {
            // A null material is logged and the renderer keeps its current material.
            if (material == null)
            {
                Debug.LogError("Sky box material is null");
                return;
            }
            skyBoxRenderer.material = material;
        }

        public void ApplySize(Vector3 size)
        {
            // The nested Max makes this the largest of x, y and z, so the scale is uniform: size
            // (10, 4, 20) gives scale (20, 20, 20).
            var maxSize = Mathf.Max(size.x, size.y, Mathf.Max(size.x, size.z));
            transform.localScale = Vector3.one * maxSize;
        }
        public void ApplyPosition(Vector3 position)
        {
            // Height is dropped before the offset is added, so the final Y comes only from
            // positionOffset.
            position.y = 0;
            transform.position = position + positionOffset;
        }
    }
}
