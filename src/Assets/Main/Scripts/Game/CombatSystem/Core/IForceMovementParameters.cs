/*
 * Settings for a forced move: start position, facing, vulnerability, collision and soft-wall
 * flags, and delegates for direction, speed and distance that are computed when called.
 */
using System;
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IForceMovementParameters
    {
        Vector3 StartDashPosition { get; set; }
        bool FaceToDirection { get; set; }
        bool Vulnerable { get; set; }
        bool DashColliding { get; set; }
        bool DashIgnoreSoftWall { get; set; }
        Func<Vector3> GetDirection { get; }
        Func<float> GetSpeed { get; }
        Func<float> GetDistance { get; }
    }
}
