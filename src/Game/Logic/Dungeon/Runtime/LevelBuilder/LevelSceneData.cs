/*
 * Describes a level prefab to the map builder through ILevelSceneData: serialized size, timing and
 * enemy-limit fields, plus spawn areas grouped by wave. SpawnArea groups the flat serialized
 * spawnAreas list into one array per wave index on first read and caches the result. MaxWave and
 * both wave lookups go through that cache. Props and the spawn trigger are found by searching
 * child components on every read. The LevelEditor.Core types are the serializable pieces the
 * prefab stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem.GamePlay;
using LevelEditor.Core;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace LevelEditor
{
    /// The root of a level prefab: its size, wave timing and spawn areas; its props are the ObjectPropData under it.
    public class LevelSceneData : MonoBehaviour, ILevelSceneData
    {
        [SerializeField] private int id;
        [SerializeField] private int width;
        [SerializeField] private int height;
        [SerializeField] private int timeDelay;
        [SerializeField] private int timeSpawn;
        [SerializeField] private bool forceSpawnDelay;
        [SerializeField] private int timeDelaySpawn;
        [SerializeField] private bool clearAllEnemy;
        [SerializeField] private bool isSpawnByTrigger;
        [SerializeField] private int countEnemy;
        [SerializeField] private int limitEnemy;
        [SerializeField] private MeshRenderer groundPlace;
        [SerializeField] private SpawnAreaData[] spawnAreas = new SpawnAreaData[0];

        /// <summary>
        /// Built once from spawnAreas and never rebuilt, so changes to spawnAreas after the first
        /// read do not show up.
        /// </summary>
        private List<SpawningAreaWrap<ISpawnAreaData[]>> spawnAreaByWave;

        public int ID => id;
        public int Width => width;
        public int Height => height;
        public int TimeDelay => timeDelay;
        public int TimeSpawn => timeSpawn;
        public bool ForceSpawnDelay => forceSpawnDelay;
        public int TimeDelaySpawn => timeDelaySpawn;
        public bool ClearAllEnemy => clearAllEnemy;
        public bool IsSpawnByTrigger => isSpawnByTrigger;
        public int CountEnemy => countEnemy;
        public int LimitEnemy => limitEnemy;
        public MeshRenderer GroundPlace => groundPlace;
        /// <summary>
        /// Runs a fresh child search, inactive children included, on every access.
        /// </summary>
        public TriggerSpawnArea SpawnTriggerArea => GetComponentInChildren<TriggerSpawnArea>(true);
        public IObjectPropData[] ObjectProps => GetComponentsInChildren<IObjectPropData>(true);
        public int MaxWave => SpawnArea.Count;

        public List<SpawningAreaWrap<ISpawnAreaData[]>> SpawnArea
        {
            get
            {
                if (spawnAreaByWave == null)
                {
                    var areas = spawnAreas ?? new SpawnAreaData[0];
                    // The wave count is the highest wave number plus one, so gaps still get an
                    // entry: areas in waves 0 and 2 give three entries, and entry 1 is empty.
                    var waves = areas.Length == 0 ? 0 : areas.Max(a => a.Wave) + 1;
                    spawnAreaByWave = Enumerable.Range(0, waves)
                        .Select(w => new SpawningAreaWrap<ISpawnAreaData[]>(areas.Where(a => a.Wave == w).ToArray<ISpawnAreaData>()))
                        .ToList();
                }
                return spawnAreaByWave;
            }
        }

        public IObjectPropData GetPlayerSpawnPoint()
        {
            // Returns the first Entrance prop in hierarchy order, or null when the prefab has
            // none.
            return ObjectProps.FirstOrDefault(p => p.PropType == ObjectPropType.Entrance);
        }

        public ISpawnAreaData[] GetSpawnAreaByWave(int wave)
        {
            // Waves out of range, negative ones included, return an empty array instead of
            // throwing.
            return wave >= 0 && wave < SpawnArea.Count ? SpawnArea[wave].value : new ISpawnAreaData[0];
        }

        public ISpawnAreaData[] GetSpawnAreaByWaveLoop(int wave)
        {
            // Cycles through the waves: with 3 waves, wave 4 maps to 1. A negative wave leaves a
            // negative remainder and so falls to the empty result.
            return MaxWave == 0 ? new ISpawnAreaData[0] : GetSpawnAreaByWave(wave % MaxWave);
        }
    }

    /// What MapController hands back once a map is built.
    public class MapBuiltData : IMapBuiltData
    {
        public ILevelSceneData LevelSceneData { get; set; }
        public ILevelMapConfig LevelMapConfig { get; set; }
        public IDungeonFloorConfig DungeonFloorConfig { get; set; }
    }
}

namespace LevelEditor.Core
{
    /// One wave's entry of ILevelSceneData.SpawnArea (Unity does not serialize lists of arrays).
    [Serializable]
    public class SpawningAreaWrap<T>
    {
        public T value;

        public SpawningAreaWrap(T value)
        {
            this.value = value;
        }
    }

    /// An area monsters of one spawning-area id appear in during one wave: the points they may stand on.
    [Serializable]
    public class SpawnAreaData : ISpawnAreaData
    {
        [SerializeField] private int id;
        [SerializeField] private int wave;
        [SerializeField] private Vector3[] points = new Vector3[0];
        /// <summary>
        /// Not serialized; it is set only at runtime through Tilemap, and until then ShowBound does
        /// nothing.
        /// </summary>
        [NonSerialized] private Tilemap tilemap;

        public int ID => id;
        public int Wave => wave;
        public Vector3[] Points => points;
        public Tilemap Tilemap { get => tilemap; set => tilemap = value; }

        public void ShowBound(bool isShow)
        {
            if (tilemap != null) tilemap.gameObject.SetActive(isShow);
        }
    }

    /// A prop placed in a level prefab (wall, entrance, exit, road...): MapController swaps it for the theme's model.
    public class ObjectPropData : MonoBehaviour, IObjectPropData
    {
        [SerializeField] private ObjectPropType propType;
        [SerializeField] private int groupID;

        public ObjectPropType PropType => propType;
        public int GroupID => groupID;
        public Vector3 Position => transform.position;
        public Quaternion Rotation => transform.rotation;
        public Vector3 Scale => transform.localScale;
        public GameObject GameObject => gameObject;
    }
}
