/*
 * Describes a dash in two parts. DashParameter holds the settings and the delegates a dash reads
 * from, with direction, speed and distances supplied as Func values so they are computed when
 * called, and Action callbacks for start, each step and stop. DashMetaData carries the dash's
 * progress and results, and the same object is the type passed to those callbacks.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Content
{
    public class DashParameter : IDashParameter
    {
        public bool UseCalculatedDistance { get; set; }
        public string Animation { get; set; }
        public bool FaceToDirection { get; set; }
        public bool DashVulnerable { get; set; }
        public bool DashColliding { get; set; }
        public int DashLayerIndex { get; set; }
        public Action<IDashMetadata> OnStartDashing { get; set; }
        public Action<IDashMetadata> OnDashing { get; set; }
        public Action<IDashMetadata> OnStopDashing { get; set; }
        public IDashMetadata DashMetaData { get; set; }
        public Func<Vector3> GetDirection { get; set; }
        public Func<float> GetSpeed { get; set; }
        public Func<float> GetEstimateDistance { get; set; }
        public Func<float> GetCalculatedDistance { get; set; }
    }

    public class DashMetaData : IDashMetadata
    {
        public List<IGameObject> ObjectsHit { get; set; }
        public int HitCount { get; set; }
        public float DashedDistance { get; set; }
        public Vector3 Destination { get; set; }
        public float CalculatedDistance { get; set; }

        /// <summary>
        /// Starts with a non-null empty hit list and zero distance and hit count, so callbacks can
        /// add to ObjectsHit without a null check; Destination and CalculatedDistance keep their
        /// defaults, Vector3.zero and 0.
        /// </summary>
        public DashMetaData()
        {
            ObjectsHit = new List<IGameObject>();
            DashedDistance = 0f;
            HitCount = 0;
        }
    }
}
