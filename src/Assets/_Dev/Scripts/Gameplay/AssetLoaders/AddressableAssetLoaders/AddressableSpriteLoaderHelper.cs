/*
 * Loads sprites through Addressables and keeps each loaded sprite in a per-path cache until
 * UnloadObject releases them all. The config maps each path to an AssetReference. LoadSpriteAsync
 * first checks the cache, then whether the reference already holds an asset, then whether another
 * call is already loading that reference. Only if none of these apply does it start the load
 * itself, tracking the reference in beingLoadReferences while it runs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Cysharp.Threading.Tasks;
namespace CombatSystem.GamePlay
{
    public class AddressableSpriteLoaderHelper : ASpriteLoaderHelper
    {
        [SerializeField]
        private AddressableAssetReferenceConfig spriteAssetReferenceConfig;

        private Sprite loadedSprite;

        private Dictionary<string, Sprite> cached = new Dictionary<string, Sprite>();
        private List<AssetReference> beingLoadReferences = new List<AssetReference>();
        public override async Task<Sprite> LoadSpriteAsync(string path)
        {
            if (cached.ContainsKey(path))
                return cached[path];

            var spriteReference = AddressableLoaderUtils.GetReference(path, spriteAssetReferenceConfig);
            if (spriteReference is null)
            {
                return null;
            }

            if (spriteReference.Asset != null)
            {
                loadedSprite = await Addressables.LoadAssetAsync<Sprite>(spriteReference);
                cached.Add(path, loadedSprite);
                return loadedSprite;
            }

            // Another call is already loading this reference, so this waits frame by frame until
            // the load is done and returns its asset; only the call that started the load adds the
            // path to the cache.
            if (beingLoadReferences.Contains(spriteReference))
            {
                await UniTask.WaitUntil(() => spriteReference.IsDone);
                loadedSprite = spriteReference.Asset as Sprite;

                return loadedSprite;
            }


            beingLoadReferences.Add(spriteReference);
            loadedSprite = await spriteReference.LoadAssetAsync<Sprite>();
            beingLoadReferences.Remove(spriteReference);

            cached.Add(path, loadedSprite);
            return loadedSprite;
        }

        public override void UnloadObject()
        {
            foreach (var value in cached)
            {
                Addressables.Release(value.Value);
            }

            cached.Clear();
        }
    }
}
