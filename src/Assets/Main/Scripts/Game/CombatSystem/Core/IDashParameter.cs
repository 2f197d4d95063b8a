/*
 * Settings for a dash: metadata, distance mode, animation and layer, facing, vulnerability and
 * collision flags, plus three lifecycle callbacks.
 */
using System;
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IDashParameter
    {
        IDashMetadata DashMetaData { get; set; }
        bool UseCalculatedDistance { get; set; }
        /// <summary>
        /// Direction, speed and distances are delegates, so their values are computed when called
        /// rather than fixed on construction.
        /// </summary>
        Func<Vector3> GetDirection { get; set; }
        Func<float> GetSpeed { get; set; }
        Func<float> GetEstimateDistance { get; set; }
        Func<float> GetCalculatedDistance { get; set; }
        string Animation { get; set; }
        int DashLayerIndex { get; set; }
        bool FaceToDirection { get; set; }
        bool DashVulnerable { get; set; }
        bool DashColliding { get; set; }

        /// <summary>
        /// Start, in-progress and stop callbacks each receive the dash metadata.
        /// </summary>
        Action<IDashMetadata> OnStartDashing { get; }
        Action<IDashMetadata> OnDashing { get; }
        Action<IDashMetadata> OnStopDashing { get; }
    }
}
