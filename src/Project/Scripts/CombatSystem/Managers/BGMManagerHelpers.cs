/*
 * Base component for loading a background music clip from its config asynchronously.
 */
namespace CombatSystem.GamePlay
{
    using CombatSystem.Core;
    using System.Threading.Tasks;
    using UnityEngine;

    public abstract class ABgmManagerHelper : MonoBehaviour, IBGMManagerHelper
    {
        public abstract Task<AudioClip> LoadAudioClipAsync(IBackgroundMusicConfig config);
    }
}
