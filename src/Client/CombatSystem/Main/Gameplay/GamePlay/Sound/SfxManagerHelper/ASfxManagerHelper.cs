/*
 * Abstract MonoBehaviour base for clip loaders, through which SfxManager loads AudioClips
 * synchronously or asynchronously from ISfxData.
 */
using CombatSystem.Core;
using System.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public abstract class ASfxManagerHelper : MonoBehaviour, ISfxManagerHelper
    {
        public abstract AudioClip LoadAudioClip(ISfxData data);
        public abstract Task<AudioClip> LoadAudioClipAsync(ISfxData data);
    }
}
