/*
 * Selects a music config by ID and plays tracks for the running, defeat and victory states, or
 * stops playback.
 */
namespace CombatSystem.Core
{
    public interface IBackgroundMusicHandler
    {
        void LoadMusicConfig(int musicConfigID);  
        void PlayGameRunningBackgroundMusic();
        void PlayGameResultDefeatBackgroundMusic();
        void PlayGameResultVictoryBackgroundMusic();
        void StopPlayBackgroundMusic();
    }
}
