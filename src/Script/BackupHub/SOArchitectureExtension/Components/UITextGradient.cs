/*
 * Tints each vertex of a UI graphic's mesh with a two-color gradient at an adjustable angle,
 * applied as a mesh effect when the graphic rebuilds.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Text Gradient")]

public class UITextGradient : BaseMeshEffect
{
    public Color m_color1 = Color.white;
    public Color m_color2 = Color.white;

    [Range(-180, 180)]
    public float m_angle = 0;


    override public void ModifyMesh(VertexHelper vh)
    {
        if (enabled)
        {
            var rectTransform = graphic.rectTransform;
            var rect = rectTransform.rect;
            Vector2 dir = UIGradientUtils.RotationDir(m_angle);
            var localPositionMatrix = UIGradientUtils.LocalPositionMatrix(new Rect(0f, 0f, 1f, 1f), dir);
            var vertex = new UIVertex();
            for (int i = 0; i < vh.currentVertCount; ++i)
            {
                vh.PopulateUIVertex(ref vertex, i);

                // The index modulo 4 picks a corner, so each four-vertex quad, such as one glyph,
                // gets the full gradient by itself.
                Vector2 localPosition = UIGradientUtils.VerticePositions[(i % 4)];
                Vector2 gradientUv = localPositionMatrix * localPosition;

                // Multiplies the existing color: y of 0 gives m_color2, 1 gives m_color1, and
                // white leaves the color unchanged.
                vertex.color *= Color.Lerp(m_color2, m_color1, gradientUv.y);

                vh.SetUIVertex(vertex, i);
            }
        }
    }
}
