/*
 * Loads a level's scene prefab from Resources under the name built from its map config. It returns
 * the prefab's LevelSceneData component, or null when the prefab is missing or has no such
 * component. The asynchronous version awaits the Resources request through UniTask and keeps the
 * loaded prefab in a field, while the synchronous version holds it only in a local.
 */
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using LevelEditor;
using LevelEditor.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class ResourceMapHelper : AGameMapHelper
    {
        GameObject loadedLevelGameObjectPrefab;

        public override LevelSceneData GetLeveLScenePrefab(ILevelMapConfig mapConfig)
        {
            var sceneName = Helper.LevelEditorDataHelper.GetScenePrefabName(mapConfig);
            var loadedLevelGameObjectPrefab = Resources.Load(sceneName) as GameObject;
            // Unity's implicit bool check treats a failed load as false, so an unknown name
            // returns null before TryGetComponent is reached.
            if (loadedLevelGameObjectPrefab && loadedLevelGameObjectPrefab.TryGetComponent(out LevelSceneData levelSceneData))
            {
                return levelSceneData;
            }
            return null;
        }

        public override async Task<LevelSceneData> GetLeveLScenePrefabAsync(ILevelMapConfig mapConfig)
        {
            var sceneName = Helper.LevelEditorDataHelper.GetScenePrefabName(mapConfig);
            // The loaded prefab is kept in the field even when it has no LevelSceneData.
            loadedLevelGameObjectPrefab = (await Resources.LoadAsync<GameObject>(sceneName)) as GameObject;

            if (loadedLevelGameObjectPrefab &&
                loadedLevelGameObjectPrefab.TryGetComponent(out LevelSceneData levelSceneData))
            {
                return levelSceneData;
            }
            return null;
        }
    }
}
