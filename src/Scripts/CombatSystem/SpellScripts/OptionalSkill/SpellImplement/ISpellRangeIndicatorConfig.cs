/*
 * Describes one spell range indicator: when it starts and how long it lasts, its shape and color,
 * its sizes and position offset, and a raycast-based size for a given origin and direction.
 */
using UnityEngine;

namespace CombatSystem.Core
{
    /// <summary>
    /// Explicit values starting at 0, so Rectangle is the default for an unset field.
    /// </summary>
    public enum SpellRangeIndicatorShapeType
    {
        Rectangle = 0,
        Circle = 1,
        Cone = 2,
        Arrow = 3
    }
    public interface ISpellRangeIndicatorConfig
    {
        float StartTime { get; set; }
        float Duration { get; set; }
        SpellRangeIndicatorShapeType ShapeType { get; set; }
        float Radius { get; }
        float ConeAngle { get; }
        float SizeX { get; }
        float SizeY { get; }
        float PositionOffsetX { get; }
        float PositionOffsetY { get; }
        float PositionOffsetZ { get; }
        Color Color { get; }
        /// <summary>
        /// Takes a world origin and direction and returns a size vector, unlike the fixed SizeX and
        /// SizeY.
        /// </summary>
        Vector3 GetSizeRaycast(Vector3 originPos, Vector3 dir);
    }

    /// <summary>
    /// Undefine = 0 is the default value for an unset field.
    /// </summary>
    public enum SpellRangeIndicatorTarget
    {
        Undefine = 0,
        Self = 1,
        Target = 2
    }
}
