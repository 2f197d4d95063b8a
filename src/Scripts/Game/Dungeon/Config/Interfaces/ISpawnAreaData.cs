/*
 * Describes a spawn area for one wave: points, a settable tilemap and a bound display toggle.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

namespace LevelEditor.Core
{
    public interface ISpawnAreaData
    {
        int ID { get; }
        int Wave { get; }
        Vector3[] Points { get; }
        Tilemap Tilemap { get;  set; }
        void ShowBound(bool isShow);

    }
}
