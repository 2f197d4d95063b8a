/*
 * Loads sfx clips from Unity Resources under the Sfx folder and caches them by SfxID, with the
 * sync and async paths sharing one cache.
 */
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class ResourcesSfxManagerHelper : ASfxManagerHelper
    {
        public const string SFX_FILE_PATH = "Sfx/{0}";

        Dictionary<int, AudioClip> cachedClips = new Dictionary<int, AudioClip>();

        public override AudioClip LoadAudioClip(ISfxData data)
        {
            if (cachedClips.ContainsKey(data.SfxID))
            {
                return cachedClips[data.SfxID];
            }
            // With a Path of Hit/Sword this loads Sfx/Hit/Sword. A failed load returns null and is
            // not cached, so the next call tries again.
            var result = Resources.Load<AudioClip>(string.Format(SFX_FILE_PATH, data.Path));
            if (result)
            {
                cachedClips.TryAdd(data.SfxID, result);
            }
            return result;
        }

        public override async Task<AudioClip> LoadAudioClipAsync(ISfxData data)
        {
            if (cachedClips.ContainsKey(data.SfxID))
            {
                return cachedClips[data.SfxID];
            }

            // Two overlapping loads of the same ID both reach Resources, and TryAdd keeps the
            // first clip stored.
            var result = await Resources.LoadAsync<AudioClip>(string.Format(SFX_FILE_PATH, data.Path));
            if (result != null)
            {
                cachedClips.TryAdd(data.SfxID, result as AudioClip);
            }
            return result as AudioClip;
        }
    }
}
