/*
 * Fetches the level scene prefab for a map config, directly or as a Task.
 */
using System.Threading.Tasks;
using LevelEditor;
using LevelEditor.Core;

namespace CombatSystem.Core
{
    public interface IGameMapHelper
    {
        Task<LevelSceneData> GetLeveLScenePrefabAsync(ILevelMapConfig mapConfig);
        LevelSceneData GetLeveLScenePrefab(ILevelMapConfig mapConfig);
    }
}
