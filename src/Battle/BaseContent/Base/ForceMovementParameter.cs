/*
 * Settings for a forced move: a start position and some flags. Direction, speed and distance are
 * delegates, so their values are computed each time they are called rather than fixed when this
 * object is filled.
 */
using System;
using UnityEngine;
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class ForceMovementParameter : IForceMovementParameters {
        public bool FaceToDirection { get; set; }
        public Vector3 StartDashPosition { get; set; }
        public bool Vulnerable { get; set; }
        public bool DashColliding { get; set; }
        public bool DashIgnoreSoftWall { get; set; }
        public Func<Vector3> GetDirection { get; set; }
        public Func<float> GetSpeed { get; set; }
        public Func<float> GetDistance { get; set; }
    }
}
