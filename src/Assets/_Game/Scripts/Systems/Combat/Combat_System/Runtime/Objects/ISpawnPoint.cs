/*
 * A spawn point with a type, a position and a prop id.
 */
using UnityEngine;

namespace CombatSystem.Core
{
    public interface ISpawnPoint
    {
        SpawnPointType SpawnType { get; }

        Vector3 Position { get; }

        int PropID { get; }

    }


}
