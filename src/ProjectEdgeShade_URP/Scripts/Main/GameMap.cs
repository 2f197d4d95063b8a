/*
 * Exposes a map's serialized spawn points through IMapData. Each MapSpawnPoint reports its type,
 * prop id and live world position.
 */
using UnityEngine;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
namespace CombatSystem.GamePlay
{
    public class GameMap:MonoBehaviour, IMapData
    {
        [SerializeField] private MapSpawnPoint[] spawnPoints;
        public ISpawnPoint[] GetSpawnPoints() {
            // An array reference conversion returns the same array, not a copy. Callers that edit
            // it change the serialized array, and storing a non-MapSpawnPoint element throws
            // ArrayTypeMismatchException.
            ISpawnPoint[] maoSpawn = spawnPoints;
            return maoSpawn;

        }
    }
    public class MapSpawnPoint:MonoBehaviour,ISpawnPoint
    {
        [field: SerializeField] public SpawnPointType SpawnType { get; set; }
        public Vector3 Position => transform.position;
        [field:SerializeField]
        public int PropID { get; set; }
    }
    
}
