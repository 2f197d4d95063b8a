/*
 * Loads background music clips through Addressables and caches them by config ID.
 * LoadAudioClipAsync first checks the cache. It then finds an AssetReference whose label matches
 * the config's audio path in the serialized reference config. Next it reuses an asset the
 * reference already holds, waits on a load another call started, or starts a new load itself. The
 * in-flight list is shared state that lets overlapping requests for one reference share a single
 * load.
 */
using Cysharp.Threading.Tasks;
using CombatSystem.Core;
using Helper;
using CI.System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Cysharp.Threading.Tasks.Linq;
using System;
using Cysharp.Threading.Tasks.Triggers;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;
using Cysharp.Threading.Tasks.Internal;

namespace CombatSystem.GamePlay
{
    public class AddressableBgmManagerHelper : ABgmManagerHelper
    {
        /// <summary>
        /// Keyed by config ID, so a hit returns before any label lookup happens.
        /// </summary>
        private Dictionary<int, AudioClip> cachedMusic = new Dictionary<int, AudioClip>();

        private AudioClip loadedAudioClip;
        /// <summary>
        /// References whose load has started but not finished; a second caller for the same
        /// reference waits on it instead of starting another load.
        /// </summary>
        private List<AssetReference> beingLoadReferences = new List<AssetReference>();

        [SerializeField] private AddressableAssetReferenceConfig musicAssetReferenceConfig;

        public override async Task<AudioClip> LoadAudioClipAsync(IBackgroundMusicConfig config)
        {
            if (cachedMusic.ContainsKey(config.ID))
            {
                return cachedMusic[config.ID];
            }

            var musicReference = GetMusicReference(config.AudioPath);

            if (musicReference == null)
            {
                Debug.LogError(
                    $"There is no reference for <{config.AudioPath}> registered in config <{musicAssetReferenceConfig.name}>");
                return null;
            }

            try
            {
                // The reference already holds a loaded asset, for example from a request under a
                // different config ID, so it is reused and cached under this ID.
                if (musicReference.Asset != null)
                {
                    loadedAudioClip = musicReference.Asset as AudioClip;
                    cachedMusic.Add(config.ID, loadedAudioClip);
                    return loadedAudioClip;
                }

                if (beingLoadReferences.Contains(musicReference))
                {
                    // Polls once per frame until the load started by the other call reports done.
                    await UniTask.WaitUntil(() => musicReference.IsDone);
                    loadedAudioClip = musicReference.Asset as AudioClip;
                    return loadedAudioClip;
                }

                // Registered before the await so that calls arriving during the load take the
                // waiting branch above.
                beingLoadReferences.Add(musicReference);
                loadedAudioClip = await musicReference.LoadAssetAsync<UnityEngine.Object>() as AudioClip;
                beingLoadReferences.Remove(musicReference);
                cachedMusic.Add(config.ID, loadedAudioClip);
                return loadedAudioClip;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Linear scan with exact string equality; the first matching label wins, and null is
        /// returned when none match.
        /// </summary>
        private AssetReference GetMusicReference(string name) {
            foreach (var item in musicAssetReferenceConfig) {
                if (item.label.Equals(name)) {
                    return item.assetReference;
                }
            }

            return null;
        }
    }
}
