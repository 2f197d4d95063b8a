/*
 * Forced rotation to given angles over a time, with a cancel flag.
 */
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IForceRotationParameters
    {
        Vector3 Angles { get; }
        float Time { get; }
        bool CancelOnForceRotate { get; }
    }
}
