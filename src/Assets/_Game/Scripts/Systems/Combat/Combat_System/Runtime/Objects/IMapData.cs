/*
 * Map data whose only query returns the map's spawn points as an array.
 */
namespace CombatSystem.Core
{
    public interface IMapData
    {
        ISpawnPoint[] GetSpawnPoints();
    }

}
