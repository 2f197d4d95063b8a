// Stand-in for the Unity-UI-Gradient asset's UIGradientUtils helper used by UITextGradient.
using UnityEngine;

public static class UIGradientUtils
{
    // 2x3 affine map: v -> (m00*x + m01*y + m02, m10*x + m11*y + m12).
    public struct Matrix2x3
    {
        public float m00, m01, m02, m10, m11, m12;

        public static Vector2 operator *(Matrix2x3 m, Vector2 v)
            => new Vector2(m.m00 * v.x + m.m01 * v.y + m.m02, m.m10 * v.x + m.m11 * v.y + m.m12);
    }

    // Corners of one glyph quad in vertex order (top-left, top-right, bottom-right, bottom-left) in a unit rect.
    public static readonly Vector2[] VerticePositions =
    {
        new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f), new Vector2(0f, 0f)
    };

    public static Vector2 RotationDir(float angle)
    {
        float rad = angle * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
    }

    // Maps a point of `rect` to gradient space: centre the point, scale the rect to a unit square, rotate it by the
    // direction (cos, sin), then move the centre back to (0.5, 0.5). The gradient runs along the result's y.
    public static Matrix2x3 LocalPositionMatrix(Rect rect, Vector2 dir)
    {
        float cos = dir.x, sin = dir.y;
        float sx = 1f / rect.width, sy = 1f / rect.height;
        float cx = rect.x + rect.width * 0.5f, cy = rect.y + rect.height * 0.5f;
        return new Matrix2x3
        {
            m00 = cos * sx, m01 = -sin * sy, m02 = 0.5f - (cos * sx * cx - sin * sy * cy),
            m10 = sin * sx, m11 = cos * sy, m12 = 0.5f - (sin * sx * cx + cos * sy * cy)
        };
    }
}
