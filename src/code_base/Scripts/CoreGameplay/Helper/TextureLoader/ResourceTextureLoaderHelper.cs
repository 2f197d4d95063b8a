/*
 * Loads textures from Unity Resources by path and caches them by path, so later requests skip the
 * load until UnloadObject unloads them all and empties the cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Behavior.Controller;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class ResourceTextureLoaderHelper : ATextureLoaderHelper
    {
        private Dictionary<string, Texture> textureDictionary = new Dictionary<string, Texture>();

        public async override Task<Texture> LoadTextureAsync(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new InvalidOperationException("Input path is null");
            }

            if (textureDictionary.ContainsKey(path))
            {
                return textureDictionary[path];
            }

            // The await on the ResourceRequest relies on the UniTask await support. A path holding
            // no Texture gives null, which fails the type check below and throws.
            var loadResult = await Resources.LoadAsync<Texture>(path);

            if (loadResult is not Texture result)
            {
                throw new FileNotFoundException("Asset not found, path: " + path);
            }

            textureDictionary.TryAdd(path, result);

            return result;
        }

        /// <summary>
        /// After this, any path is loaded again from Resources on its next request, since the cache
        /// is emptied.
        /// </summary>
        public override void UnloadObject()
        {
            foreach(var pair in textureDictionary)
            {
                Resources.UnloadAsset(pair.Value);
            }
            
            textureDictionary.Clear();
        }
    }
}
