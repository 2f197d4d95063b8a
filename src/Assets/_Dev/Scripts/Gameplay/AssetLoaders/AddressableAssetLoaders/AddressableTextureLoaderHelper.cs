/*
 * Loads textures through Addressables by looking up each path in textureAssetReferenceConfig, and
 * caches each result per path until UnloadObject releases every cached texture and clears the
 * cache. An empty path, or a path without a registered reference, is logged as an error and gives
 * null. A reference that already holds an asset is loaded again through Addressables. Overlapping
 * requests for a reference that is still loading share that single load through
 * beingLoadReferences.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Cysharp.Threading.Tasks;
namespace CombatSystem.GamePlay
{
    public class AddressableTextureLoaderHelper : ATextureLoaderHelper
    {
    [SerializeField]
    private AddressableAssetReferenceConfig textureAssetReferenceConfig;

    private Texture loadedTexture;

    private Dictionary<string, Texture> cached = new Dictionary<string, Texture>();
    private List<AssetReference> beingLoadReferences = new List<AssetReference>();
    public override async Task<Texture> LoadTextureAsync(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            Debug.LogError("Texture path is empty");
            return null;
        }

        if (cached.ContainsKey(path))
            return cached[path];

        var textureReference =  AddressableLoaderUtils.GetReference(path, textureAssetReferenceConfig);
        if (textureReference is null)
        {
            Debug.LogError($"There is no reference for <{path}> registered in config <{textureAssetReferenceConfig.name}>");
            return null;
        }

        if (textureReference.Asset != null)
        {
            loadedTexture = await Addressables.LoadAssetAsync<Texture>(textureReference);
            cached.Add(path, loadedTexture);
            return loadedTexture;
        }

        if (beingLoadReferences.Contains(textureReference))
        {
            await UniTask.WaitUntil(() => textureReference.IsDone);
            loadedTexture = textureReference.Asset as Texture;

            return loadedTexture;
        }


        // Marking the reference before awaiting lets overlapping calls for it take the waiting
        // branch instead of starting a second load; the mark is removed once the texture arrives.
        beingLoadReferences.Add(textureReference);
        loadedTexture = await textureReference.LoadAssetAsync<Texture>();
        beingLoadReferences.Remove(textureReference);

        cached.Add(path, loadedTexture);
        return loadedTexture;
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
