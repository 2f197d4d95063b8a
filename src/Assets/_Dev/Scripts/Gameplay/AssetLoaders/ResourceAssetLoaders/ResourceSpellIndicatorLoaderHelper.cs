/*
 * Loads spell indicator prefabs from Resources and caches, by path, the BaseSpellIndicator
 * component found on each. The cache is kept until UnloadObject clears it and asks Resources to
 * unload unused assets. Both load methods take the same steps. The blocking method returns null
 * for an empty path or a missing prefab, where the async method throws.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class ResourceSpellIndicatorLoaderHelper : ASpellIndicatorLoaderHelper
    {
        private Dictionary<string, BaseSpellIndicator> cached = new Dictionary<string, BaseSpellIndicator>();

        public override BaseSpellIndicator LoadSpellControlledIndicator(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            if (cached.ContainsKey(path))
            {
                return cached[path];
            }

            var loadedObject = Resources.Load<GameObject>(path);
            // The component is cached, not the GameObject; a prefab without a BaseSpellIndicator
            // gives null and is not cached.
            var asset = loadedObject != null ? loadedObject.GetComponent<BaseSpellIndicator>() : null;
            if (asset != null)
            {
                cached.TryAdd(path, asset);
            }

            return asset;
        }

        public override void UnloadObject()
        {
            cached.Clear();
            Resources.UnloadUnusedAssets();
        }

        public override async Task<BaseSpellIndicator> LoadSpellControlledIndicatorAsync(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new System.InvalidOperationException("Input path is null");
            }

            if (cached.ContainsKey(path))
            {
                return cached[path];
            }
            
            var gameObject  = await Resources.LoadAsync<GameObject>(path) as GameObject;
            if (gameObject == null)
            {
                throw new FileNotFoundException("Asset not found, path: " + path);
            }

            var asset = gameObject.GetComponent<BaseSpellIndicator>();
            if (asset != null)
            {
                // TryAdd leaves an existing entry in place, so two overlapping loads of the same
                // path do not throw here.
                cached.TryAdd(path, asset);
            }

            return asset;
        }
    }
}
