/*
 * Playback settings for a sound effect: a position or an object to attach to, plus duration,
 * delay, looping, pitch and volume, all freely settable.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Content {
    public class SfxPlayParameters : ISfxPlayParameters {
        public Vector3 Position { get; set; }
        public IGameObject AttachGameObject { get; set; }
        public float Duration { get; set; }
        public float Delay { get; set; }
        public bool Loop { get; set; }
        public float Pitch { get; set; }
        public float Volume { get; set; }
    }
}
