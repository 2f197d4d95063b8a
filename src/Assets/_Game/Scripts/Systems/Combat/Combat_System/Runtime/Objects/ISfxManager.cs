/*
 * Loads audio clips for sfx data directly or as a Task, exposes a load helper, plays sounds by id
 * in the world or for the UI, and removes handlers.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.Core
{
    public interface ISfxManager
    {
        AudioClip LoadAudioClip(ISfxData data);

        ISfxManagerHelper SfxManagerHelper { get; }
        Task<AudioClip> LoadAudioClipAsync(ISfxData data);

        void PlaySfx(int sfxID, ISfxPlayParameters parameters);

        void PlayUISfx(int sfxID, float pitch, float volume, float duration, float delay);

        void RemoveHandler(ISfxHandler sfxHandler);
    }
}
