/*
 * Resolves sound-effect clips through Addressables by matching an effect's path against the labels
 * in a serialized config, then caches each clip by its effect ID. The blocking and asynchronous
 * loaders share that cache and that lookup. The asynchronous loader also records references whose
 * load is still running, so a second request for the same reference waits for the first load
 * instead of starting another.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace CombatSystem.GamePlay
{
    public class AddressableSfxManagerHelper : ASfxManagerHelper
    {
        /// <summary>
        /// Keyed by SfxID rather than path, so two IDs with the same path each get their own entry.
        /// </summary>
        Dictionary<int, AudioClip> cachedClips = new Dictionary<int, AudioClip>();

        [SerializeField] private AddressableAssetReferenceConfig sfxAssetReferenceConfig;

        /// <summary>
        /// References whose async load has started but whose await has not yet returned.
        /// </summary>
        List<AssetReference> beingLoadReferences = new List<AssetReference>();

        /// <summary>
        /// Field shared by both loaders; it holds whichever clip was resolved last.
        /// </summary>
        AudioClip loadedAudioClip;

        public override AudioClip LoadAudioClip(ISfxData data)
        {
            if (cachedClips.ContainsKey(data.SfxID))
            {
                return cachedClips[data.SfxID];
            }

            var sfxReference = GetSfxReference(data.Path);
            if (sfxReference == null)
            {
                Debug.LogError($"There is no reference for <{data.Path}> registered in config <{sfxAssetReferenceConfig.name}>");
                return null;
            }

            // A reference whose asset is already loaded hands it over directly, so no new load is
            // started.
            if (sfxReference.Asset != null)
            {
                loadedAudioClip = sfxReference.Asset as AudioClip;
                cachedClips.Add(data.SfxID, loadedAudioClip);
                return loadedAudioClip;
            }
            var loading = sfxReference.LoadAssetAsync<AudioClip>();
            // WaitForCompletion blocks the caller until the Addressables load finishes.
            loadedAudioClip = loading.WaitForCompletion();
            cachedClips.Add(data.SfxID, loadedAudioClip);

            return loadedAudioClip;
        }

        public override async Task<AudioClip> LoadAudioClipAsync(ISfxData data)
        {
            if (cachedClips.ContainsKey(data.SfxID))
            {
                return cachedClips[data.SfxID];
            }

            var sfxReference = GetSfxReference(data.Path);
            if (sfxReference == null)
            {
                Debug.LogError($"There is no reference for <{data.Path}> registered in config <{sfxAssetReferenceConfig.name}>");
                return null;
            }

            if (sfxReference.Asset != null)
            {
                loadedAudioClip = sfxReference.Asset as AudioClip;
                cachedClips.Add(data.SfxID, loadedAudioClip);
                return loadedAudioClip;
            }
            if (beingLoadReferences.Contains(sfxReference))
            {
                // Waits frame by frame for the earlier caller's load to finish; that caller adds
                // the cache entry, so none is added here.
                await UniTask.WaitUntil(() => sfxReference.IsDone);
                loadedAudioClip = sfxReference.Asset as AudioClip;
                return loadedAudioClip;
            }

            beingLoadReferences.Add(sfxReference);
            loadedAudioClip = await sfxReference.LoadAssetAsync<AudioClip>();
            beingLoadReferences.Remove(sfxReference);
            
            cachedClips.Add(data.SfxID, loadedAudioClip);

            return loadedAudioClip;
        }

        /// <summary>
        /// Scans in order and returns the first entry whose label equals the path, or null if none
        /// matches.
        /// </summary>
        AssetReference GetSfxReference(string path)
        {
            foreach (var item in sfxAssetReferenceConfig)
            {
                if (item.label.Equals(path))
                {
                    return item.assetReference;
                }
            }
            return null;
        }
    }
}
