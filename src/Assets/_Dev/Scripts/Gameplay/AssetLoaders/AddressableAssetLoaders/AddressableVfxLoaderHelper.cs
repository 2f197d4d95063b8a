/*
 * Loads VFX prefabs through Addressables in two ways: LoadVfx blocks until the prefab is loaded,
 * and LoadVfxAsync awaits it. Both share one per-path cache and one list of references being
 * loaded. The config maps each path to an AssetReference, and an unregistered path is logged as a
 * warning and gives null. Only LoadVfxAsync adds to beingLoadReferences, so LoadVfx blocks on the
 * handle of an async load already running for the same reference. UnloadObject releases every
 * cached prefab and empties the cache.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Cysharp.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;
namespace CombatSystem.GamePlay
{
    public class AddressableVfxLoaderHelper : AVfxLoaderHelper
    {
        [SerializeField]
        private AddressableAssetReferenceConfig vfxReferenceConfigs;

        private GameObject loadedVfx;

        public override GameObject LoadVfx(string path)
        {
            if (cached.ContainsKey(path))
                return cached[path];

            var vfxReference = AddressableLoaderUtils.GetReference(path, vfxReferenceConfigs);
            if (vfxReference is null)
            {
                Debug.LogWarning($"There is no reference for <{path}> registered in config <{vfxReferenceConfigs.name}>");
                return null;
            }

            // An async load is running for this reference, so WaitForCompletion blocks until its
            // handle finishes; the result is cast to GameObject and returned without being cached
            // here.
            if (beingLoadReferences.Contains(vfxReference))
            {
                loadedVfx = vfxReference.OperationHandle.WaitForCompletion() as GameObject;
                return loadedVfx;
            }

            if (vfxReference.Asset != null)
            {
                loadedVfx = Addressables.LoadAssetAsync<GameObject>(vfxReference).WaitForCompletion();
                cached.Add(path, loadedVfx);
                return loadedVfx;
            }

            // No load has started for this reference, so one is started here and completed
            // synchronously within this call.
            var vfxLoadAwaiter = vfxReference.LoadAssetAsync<GameObject>();
            loadedVfx = vfxLoadAwaiter.WaitForCompletion();
            cached.Add(path, loadedVfx);
            
            return loadedVfx;
        }

        public override void UnloadObject()
        {
            foreach (var value in cached)
            {
                Addressables.Release(value.Value);
            }

            cached.Clear();
        }

        /// <summary>
        /// These fields are declared below LoadVfx but are used by both load methods and by
        /// UnloadObject.
        /// </summary>
        private Dictionary<string, GameObject> cached = new Dictionary<string, GameObject>();
        private List<AssetReference> beingLoadReferences = new List<AssetReference>();
        public override async Task<GameObject> LoadVfxAsync(string path)
        {
            if (cached.ContainsKey(path))
                return cached[path];

            var vfxReference = AddressableLoaderUtils.GetReference(path, vfxReferenceConfigs);
            if (vfxReference is null)
            {
                Debug.LogWarning($"There is no reference for <{path}> registered in config <{vfxReferenceConfigs.name}>");
                return null;
            }

            if (vfxReference.Asset != null)
            {
                loadedVfx = await Addressables.LoadAssetAsync<GameObject>(vfxReference);
                cached.Add(path, loadedVfx);
                return loadedVfx;
            }

            // Unlike in LoadVfx, this check runs after the Asset check, so a reference whose asset
            // has already arrived takes the branch above instead.
            if (beingLoadReferences.Contains(vfxReference))
            {
                await UniTask.WaitUntil(() => vfxReference.IsDone);
                loadedVfx = vfxReference.Asset as GameObject;
            
                return loadedVfx;
            }
        
        
            beingLoadReferences.Add(vfxReference);
            loadedVfx = await vfxReference.LoadAssetAsync<GameObject>();
            beingLoadReferences.Remove(vfxReference);
        
            cached.Add(path, loadedVfx);
            return loadedVfx;
        }
    }
}
