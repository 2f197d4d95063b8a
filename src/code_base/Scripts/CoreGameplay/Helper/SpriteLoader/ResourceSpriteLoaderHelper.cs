/*
 * Loads sprites from Unity Resources by path and keeps each one in a cache, so repeat requests for
 * a path return the same sprite until UnloadObject releases them.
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
    public class ResourceSpriteLoaderHelper : ASpriteLoaderHelper
    {
        private Dictionary<string, Sprite> spriteDictionary = new Dictionary<string, Sprite>();

        public override async Task<Sprite> LoadSpriteAsync(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new InvalidOperationException("Input path is null");
            }

            // A cached path returns without touching Resources. Only successful loads below fill
            // the cache.
            if (spriteDictionary.ContainsKey(path))
            {
                return spriteDictionary[path];
            }

            var loadResult = await Resources.LoadAsync<Sprite>(path);

            if (loadResult is not Sprite result)
            {
                throw new FileNotFoundException("Asset not found, path: " + path);
            }

            // If another call stored this path while this one awaited, TryAdd keeps the earlier
            // entry and this call still returns its own sprite.
            spriteDictionary.TryAdd(path, result);

            return result;
        }

        public override void UnloadObject()
        {
            foreach (var pair in spriteDictionary)
            {
                Resources.UnloadAsset(pair.Value);
            }

            spriteDictionary.Clear();
        }
    }
}
