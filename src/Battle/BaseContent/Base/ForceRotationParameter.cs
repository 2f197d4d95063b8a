/*
 * Settings for a forced rotation: target angles, a time value and a cancel flag.
 */
using UnityEngine;
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class ForceRotationParameter : IForceRotationParameters {
        public Vector3 Angles { get; set; }
        public float Time { get; set; }
        public bool CancelOnForceRotate { get; set; }
    }
}
