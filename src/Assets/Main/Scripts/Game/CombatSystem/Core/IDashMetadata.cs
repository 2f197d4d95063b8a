/*
 * Mutable record of a dash in progress: objects hit, hit count, distance covered, destination and
 * calculated distance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IDashMetadata
    {
        List<IGameObject> ObjectsHit { get; set; }
        int HitCount { get; set; }
        float DashedDistance { get; set; }
        Vector3 Destination { get; set; }
        float CalculatedDistance { get; set; }
    }
}
