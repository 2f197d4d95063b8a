/*
 * Per-call sound settings: a position or an object to attach to, pitch, volume, duration, delay
 * and loop; only Volume has a setter.
 */
using UnityEngine;

namespace CombatSystem.Core
{
    public interface ISfxPlayParameters
    {
        Vector3 Position { get; }
        IGameObject AttachGameObject { get; }

        float Pitch { get; }

        float Volume { get; set; }

        float Duration { get; }

        float Delay { get; }

        bool Loop { get; }
    }
}
