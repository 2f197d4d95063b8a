/*
 * Plays background music by config ID or stops it, and exposes its clip-loading helper.
 */
namespace CombatSystem.Core
{
    public interface IBMManager
    {
        public IBGMManagerHelper BgmManagerHelper{get;}
        public void PlayBGMusic(int configID);       
        public void StopPlayingBGMusic(); 
    }
}
