/*
 * Loads background music clips from the Resources folder and caches them by config ID. The path
 * comes from the config's audio path placed under the BGM folder, and each call either returns the
 * cached clip or awaits a Resources load.
 */
using Cysharp.Threading.Tasks;
using CombatSystem.Core;
using Helper;
using CI.System;
using UnityEngine;
using Cysharp.Threading.Tasks.Linq;
using System;
using Cysharp.Threading.Tasks.Triggers;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace CombatSystem.GamePlay
{
    public class ResourcesBgmManagerHelper : ABgmManagerHelper
    {
        private Dictionary<int, AudioClip> cachedMusic = new Dictionary<int, AudioClip>();

        private AudioClip loadedAudioClip;
        /// <summary>
        /// Format for the Resources path; an audio path of "Battle" becomes "BGM/Battle".
        /// </summary>
        public const string BGM_FILE_PATH = "BGM/{0}";

        public override async Task<AudioClip> LoadAudioClipAsync(IBackgroundMusicConfig config)
        {
            if (cachedMusic.ContainsKey(config.ID))
            {
                return cachedMusic[config.ID];
            }

            try
            {
                var loadedAsset = await Resources.LoadAsync<AudioClip>(string.Format(BGM_FILE_PATH, config.AudioPath));
                var audioClip = loadedAsset as AudioClip;

                // Only found clips are cached, so a missing asset returns null and is looked up
                // again on the next call.
                if (audioClip != null)
                {
                    // TryAdd keeps the clip an overlapping call already stored instead of throwing
                    // on the duplicate ID.
                    cachedMusic.TryAdd(config.ID, audioClip);
                }

                return audioClip;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
