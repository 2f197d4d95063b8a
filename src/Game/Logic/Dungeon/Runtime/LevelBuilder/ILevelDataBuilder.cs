/*
 * Describes the built data of one level scene: grid size, spawn timing values, wave limits, enemy
 * counts, placed props and spawn areas grouped by wave.
 */
using CombatSystem.GamePlay;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace LevelEditor.Core
{
    public interface ILevelSceneData
    {
        int ID { get; }
        int Width { get; }
        int Height { get; }
        int TimeDelay { get; }
        int TimeSpawn { get; }
        bool ForceSpawnDelay { get; }
        int TimeDelaySpawn { get; }
        bool ClearAllEnemy { get; }
        int MaxWave { get; }
        IObjectPropData[] ObjectProps { get; }
        /// <summary>
        /// Spawn areas are held as a list of wraps, and each wrap carries an array of spawn area
        /// data.
        /// </summary>
        List<SpawningAreaWrap<ISpawnAreaData[]>> SpawnArea { get; }
        
        MeshRenderer GroundPlace { get; }
        TriggerSpawnArea SpawnTriggerArea { get; }
        IObjectPropData GetPlayerSpawnPoint();
        /// <summary>
        /// Areas for a wave can be fetched two ways, a plain lookup and a loop variant, both
        /// returning arrays of spawn area data.
        /// </summary>
        ISpawnAreaData[] GetSpawnAreaByWave(int wave);
        ISpawnAreaData[] GetSpawnAreaByWaveLoop(int wave);

        bool IsSpawnByTrigger { get; }
        int CountEnemy { get; }
        int LimitEnemy { get; }
    }

}
