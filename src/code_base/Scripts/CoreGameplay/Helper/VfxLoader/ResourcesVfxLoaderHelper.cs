/*
 * Loads VFX prefabs from Unity Resources by path, using one cache shared by the sync and async
 * loads. UnloadObject empties the cache and then asks Unity to release assets that are no longer
 * referenced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using Behavior.Controller;
using Cysharp.Threading.Tasks;

namespace CombatSystem.GamePlay
{
    public class ResourcesVfxLoaderHelper : AVfxLoaderHelper
    {
        /// <summary>
        /// Maps each resource path to its loaded prefab. Only successful loads are stored, so a
        /// missing path is tried again on every call.
        /// </summary>
        private Dictionary<string, UnityEngine.GameObject> cached = new Dictionary<string, UnityEngine.GameObject>();

        /// <summary>
        /// Returns null for an empty path or a missing asset instead of throwing.
        /// </summary>
        public override GameObject LoadVfx(string path)
        {
            if(string.IsNullOrEmpty(path))
            {
                return null;
            }

            if(cached.ContainsKey(path))
            {
                return cached[path];
            }

            var result = Resources.Load<UnityEngine.GameObject>(path);

            if (result)
            {
                cached.TryAdd(path, result);
            }

            return result;
        }

        public override void UnloadObject()
        {
            cached.Clear();
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Unlike LoadVfx, it throws on an empty path or a missing asset.
        /// </summary>
        public async override Task<GameObject> LoadVfxAsync(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new InvalidOperationException("Input path is null");
            }

            if (cached.ContainsKey(path))
            {
                return cached[path];
            }

            var loadResult = await Resources.LoadAsync<UnityEngine.GameObject>(path);

            if (loadResult is not UnityEngine.GameObject result)
            {
                throw new FileNotFoundException("Asset not found, path: " + path);
            }

            // TryAdd keeps the existing entry if another load for the same path finished during
            // the await.
            cached.TryAdd(path, result);

            return result;
        }
    }
}
