/*
 * Abstract MonoBehaviour base for IBackgroundMusicHandler: subclasses load a music theme by config
 * ID, then play the running, victory or defeat background music, or stop it.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public abstract class AMusicHandler : MonoBehaviour, IBackgroundMusicHandler
    {
        public abstract void LoadMusicConfig(int musicConfigID);
        public abstract void PlayGameResultDefeatBackgroundMusic();
        public abstract void PlayGameResultVictoryBackgroundMusic();
        public abstract void PlayGameRunningBackgroundMusic();
        public abstract void StopPlayBackgroundMusic();
    }
}
