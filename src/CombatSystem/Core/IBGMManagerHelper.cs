/*
 * Loads an AudioClip asynchronously for a background music config, returning a Task.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IBGMManagerHelper
    {
        Task<AudioClip> LoadAudioClipAsync(IBackgroundMusicConfig config);
    }
}
