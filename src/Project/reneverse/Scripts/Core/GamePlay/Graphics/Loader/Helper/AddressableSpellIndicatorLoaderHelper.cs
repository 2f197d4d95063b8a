/*
 * Loads spell indicator prefabs by path through Addressables and returns their BaseSpellIndicator
 * component, caching components by path. The synchronous method blocks on the load. The async one
 * awaits it and uses beingLoadReferences so that overlapping calls for the same reference wait on
 * the first load. Both load paths cache a component only when it is non-null. UnloadObject
 * releases the GameObject of each cached component and clears the cache.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace CombatSystem.GamePlay
{
    public class AddressableSpellIndicatorLoaderHelper : ASpellIndicatorLoaderHelper
    {
        [SerializeField] AddressableAssetReferenceConfig modelAssetReferenceConfig;

        /// <summary>
        /// Shared by both load methods and overwritten on every call.
        /// </summary>
        private BaseSpellIndicator loadedModel;
        private Dictionary<string, BaseSpellIndicator> cached = new Dictionary<string, BaseSpellIndicator>();

        public override BaseSpellIndicator LoadSpellControlledIndicator(string path)
        {
            if (cached.ContainsKey(path))
            {
                return cached[path];
            }

            AssetReference modelReference = AddressableLoaderUtils.GetReference(path, modelAssetReferenceConfig);

            if (modelReference == null)
            {
                Debug.LogError("There is no reference for <" + path + "> registered in config <" +
                               modelAssetReferenceConfig.name + ">");

                return null;
            }

            if (modelReference.Asset != null)
            {
                // Unlike the fresh-load path below, this branch caches the component even when
                // GetComponent returns null.
                loadedModel = (modelReference.Asset as GameObject).GetComponent<BaseSpellIndicator>();
                cached.Add(path, loadedModel);
                return loadedModel;
            }

            var handler = modelReference.LoadAssetAsync<GameObject>();

            GameObject prefab = handler.WaitForCompletion();
            loadedModel = prefab.GetComponent<BaseSpellIndicator>();

            // If the prefab has no BaseSpellIndicator, the call returns null and nothing is
            // cached, so the next call for this path looks the path up again.
            if (loadedModel != null)
                cached.Add(path, loadedModel);
            return loadedModel;
        }

        public override void UnloadObject()
        {
            foreach (var pair in cached)
            {
                // Release is called on the prefab GameObject that owns each cached component.
                Addressables.Release(pair.Value.gameObject);
            }

            cached.Clear();
        }

        private List<AssetReference> beingLoadReferences = new List<AssetReference>();

        public override async Task<BaseSpellIndicator> LoadSpellControlledIndicatorAsync(string path)
        {
            if (cached.ContainsKey(path))
            {
                return cached[path];
            }

            var modelReference = AddressableLoaderUtils.GetReference(path, modelAssetReferenceConfig);

            if (modelReference == null)
            {
                Debug.LogError("There is no reference for <" + path + "> registered in config <" +
                               modelAssetReferenceConfig.name + ">");

                return null;
            }

            if (modelReference.Asset != null)
            {
                // The null-conditional gives null when the asset is not a GameObject, and this
                // branch returns without caching.
                loadedModel = (modelReference.Asset as GameObject)?.GetComponent<BaseSpellIndicator>();
                return loadedModel;
            }

            if (beingLoadReferences.Contains(modelReference))
            {
                // Another call is loading the same reference, so this one waits each frame until
                // IsDone and then reads the finished asset.
                await UniTask.WaitUntil(() => modelReference.IsDone);
                loadedModel = (modelReference.Asset as GameObject)?.GetComponent<BaseSpellIndicator>();
                return loadedModel;
            }

            beingLoadReferences.Add(modelReference);
            // The reference stays in beingLoadReferences for the whole await. That is the window
            // in which other calls take the waiting branch above.
            loadedModel = (await modelReference.LoadAssetAsync<GameObject>()).GetComponent<BaseSpellIndicator>();
            beingLoadReferences.Remove(modelReference);
            if (loadedModel != null)
                cached.Add(path, loadedModel);
            return loadedModel;
        }
    }
}
