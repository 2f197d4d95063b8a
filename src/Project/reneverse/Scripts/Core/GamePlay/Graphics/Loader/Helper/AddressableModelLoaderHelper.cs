/*
 * Resolves a path to a GameObject prefab through Addressables, finding the reference in a
 * serialized config and caching results by path. LoadModel blocks on the load. LoadModelAsync
 * awaits it and tracks references still loading, so overlapping calls for the same reference wait
 * on the first load. UnloadObject releases cached assets and any references still loading, then
 * empties both collections.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace CombatSystem.GamePlay
{
    public class AddressableModelLoaderHelper : AModelLoaderHelper
    {
        [SerializeField] AddressableAssetReferenceConfig modelAssetReferenceConfig;

        /// <summary>
        /// Holds the latest result of either load method and is overwritten on every call.
        /// </summary>
        private GameObject loadedModel;
        private Dictionary<string, GameObject> cached = new Dictionary<string, GameObject>();

        public override GameObject LoadModel(string path)
        {
            // A cached path returns at once, without reading the config or calling Addressables.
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

            // If the reference already holds a loaded asset, for example from an earlier async
            // load, that asset is reused and cached rather than loaded again.
            if (modelReference.Asset != null)
            {
                loadedModel = modelReference.Asset as GameObject;
                cached.Add(path, loadedModel);
                return loadedModel;
            }

            var handler = modelReference.LoadAssetAsync<GameObject>();
            // WaitForCompletion blocks the calling thread until the asset is loaded.
            loadedModel = handler.WaitForCompletion();
            cached.Add(path, loadedModel);
            return loadedModel;
        }

        public override void UnloadObject()
        {
            foreach (var pair in cached)
            {
                Addressables.Release(pair.Value);
            }

            cached.Clear();

            foreach (var reference in beingLoadReferences)
            {
                reference.ReleaseAsset();
            }

            beingLoadReferences.Clear();
        }

        private List<AssetReference> beingLoadReferences = new List<AssetReference>();

        public override async Task<GameObject> LoadModelAsync(string path)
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
                loadedModel = modelReference.Asset as GameObject;
                return loadedModel;
            }

            // The reference is mid-load in another call, so this call checks IsDone each frame and
            // returns the finished asset without adding it to the cache.
            if (beingLoadReferences.Contains(modelReference))
            {
                await UniTask.WaitUntil(() => modelReference.IsDone);
                loadedModel = modelReference.Asset as GameObject;
                return loadedModel;
            }

            beingLoadReferences.Add(modelReference);
            loadedModel = await modelReference.LoadAssetAsync<GameObject>();
            beingLoadReferences.Remove(modelReference);
            cached.Add(path, loadedModel);
            return loadedModel;
        }
    }
}
