/*
 * Loads the AudioClip for sfx data, either directly or as a Task.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.Core
{
    public interface ISfxManagerHelper
    {
        Task<AudioClip> LoadAudioClipAsync(ISfxData data);
        AudioClip LoadAudioClip(ISfxData data);
    }

}
