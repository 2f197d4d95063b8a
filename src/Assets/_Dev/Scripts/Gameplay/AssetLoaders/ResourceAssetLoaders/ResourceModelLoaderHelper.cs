/*
 * Loads model prefabs from Resources by path and keeps each prefab it finds in a per-path cache
 * until UnloadObject clears it. LoadModel returns null for an empty path or a missing asset, while
 * LoadModelAsync throws in both cases.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class ResourceModelLoaderHelper : AModelLoaderHelper
    {
        private Dictionary<string, GameObject> cached = new Dictionary<string, GameObject>();

        public override GameObject LoadModel(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            if (cached.ContainsKey(path))
            {
                return cached[path];
            }

            var asset = Resources.Load<GameObject>(path);
            // Unity's implicit bool conversion is false for a null result, so a missing asset is
            // returned as null and never cached.
            if (asset)
            {
                cached.TryAdd(path, asset);
            }

            return asset;
        }

        public override void UnloadObject()
        {
            // Clearing the cache first drops its references to the prefabs, so that
            // UnloadUnusedAssets can count them as unused.
            cached.Clear();
            Resources.UnloadUnusedAssets();
        }

        public override async Task<GameObject> LoadModelAsync(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new System.InvalidOperationException("Input path is null");
            }

            if (cached.ContainsKey(path))
            {
                return cached[path];
            }
            
            var asset  = await Resources.LoadAsync<GameObject>(path) as GameObject;
            if (asset == null)
            {
                throw new FileNotFoundException("Asset not found, path: " + path);
            }

            cached.TryAdd(path, asset);
            
            return asset;
        }
    }
}
