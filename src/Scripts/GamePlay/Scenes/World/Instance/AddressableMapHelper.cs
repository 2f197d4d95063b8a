/*
 * Loads a level map's prefab through Addressables and returns its LevelSceneData component. The
 * prefab is found by matching the map ID, as a string, against the labels in a serialized
 * reference config. The blocking path waits on the reference's load handle directly. The async
 * path checks, in order, a per-ID cache, an asset already on the reference, and a list of loads
 * still in flight, and only then starts its own load. Both paths keep the last prefab they got in
 * a shared field.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using LevelEditor;
using LevelEditor.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Debug = UnityEngine.Debug;

namespace CombatSystem.GamePlay
{
    public class AddressableMapHelper : AGameMapHelper
    {
        /// <summary>
        /// Prefabs keyed by map ID. Only the async path fills this, after its own load finishes,
        /// and the blocking path never reads it.
        /// </summary>
        private Dictionary<int, GameObject> cached = new Dictionary<int, GameObject>();
        private GameObject loadedLevelGameObjectPrefab;

        [SerializeField]
        private AddressableAssetReferenceConfig
            levelReferenceConfig;

        /// <summary>
        /// References whose load the async path has started but not yet finished, so that a second
        /// caller for the same map waits for that load instead of starting another.
        /// </summary>
        private List<AssetReference> beingLoadReferences = new List<AssetReference>();

        public override LevelSceneData GetLeveLScenePrefab(ILevelMapConfig mapConfig)
        {
            var levelPrefabReference = GetLevelPrefabReference(mapConfig.MapID.ToString());
            if (levelPrefabReference == null)
            {
                Debug.LogError(
                    $"There is no reference for <{mapConfig.MapID}> registered in config <{levelReferenceConfig.name}>");
                return null;
            }

            // A valid handle means a load was already started, so it is waited on rather than
            // loaded a second time.
            if (levelPrefabReference.OperationHandle.IsValid())
            {
                loadedLevelGameObjectPrefab = levelPrefabReference.OperationHandle.WaitForCompletion() as GameObject;
            }
            else
            {
                var loadingOperationHandle = levelPrefabReference.LoadAssetAsync<GameObject>();
                loadedLevelGameObjectPrefab = loadingOperationHandle.WaitForCompletion();
            }
            if (loadedLevelGameObjectPrefab)
            {
                // Null when the prefab has no LevelSceneData component.
                return loadedLevelGameObjectPrefab.TryGetComponent(out LevelSceneData sceneData) ? sceneData : null;
            }
            return null;
        }

        public override async Task<LevelSceneData> GetLeveLScenePrefabAsync(ILevelMapConfig mapConfig)
        {
            Debug.Log($"Get level scene prefab id: {mapConfig.MapID}");
            if (cached.ContainsKey(mapConfig.MapID)) return cached[mapConfig.MapID].GetComponent<LevelSceneData>();
            var levelPrefabReference = GetLevelPrefabReference(mapConfig.MapID.ToString());
            if (levelPrefabReference == null)
            {
                Debug.LogError(
                    $"There is no reference for <{mapConfig.MapID}> registered in config <{levelReferenceConfig.name}>");
                return null;
            }

            if (levelPrefabReference.Asset != null)
            {
                loadedLevelGameObjectPrefab = levelPrefabReference.Asset as GameObject;
                return loadedLevelGameObjectPrefab.GetComponent<LevelSceneData>();
            }

            if (beingLoadReferences.Contains(levelPrefabReference))
            {
                // Checks every frame until the in-flight load reports done, then reads the asset
                // it left on the reference.
                await Cysharp.Threading.Tasks.UniTask.WaitUntil(() => levelPrefabReference.IsDone);
                loadedLevelGameObjectPrefab = levelPrefabReference.Asset as GameObject;
                return loadedLevelGameObjectPrefab.GetComponent<LevelSceneData>();
            }

            beingLoadReferences.Add(levelPrefabReference);
            loadedLevelGameObjectPrefab = await levelPrefabReference.LoadAssetAsync<GameObject>();
            beingLoadReferences.Remove(levelPrefabReference);
            cached.Add(mapConfig.MapID, loadedLevelGameObjectPrefab);
            return loadedLevelGameObjectPrefab.GetComponent<LevelSceneData>();
        }

        private AssetReference GetLevelPrefabReference(string name)
        {
            // Returns the first entry whose label equals the name exactly, so map ID 7 needs the
            // label "7".
            foreach (var keyRef in levelReferenceConfig)
            {
                if (keyRef.label.Equals(name))
                {
                    return keyRef.assetReference;
                }
            }

            return null;
        }
    }
}
