using UnityEngine;

namespace CombatSystem.Scripts
{
    /// Jump and throw arcs: a parabola that starts and ends at 0 and peaks at the given height halfway (t from 0 to 1).
    public static class MathParabola
    {
        public static float Parabola(float height, float t)
        {
            return 4f * height * t * (1f - t);
        }

        public static Vector3 Parabola(Vector3 start, Vector3 end, float height, float t)
        {
            var point = Vector3.Lerp(start, end, t);
            return new Vector3(point.x, Parabola(height, t) + Mathf.Lerp(start.y, end.y, t), point.z);
        }
    }
}
