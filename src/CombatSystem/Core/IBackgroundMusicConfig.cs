/*
 * Mutable background music entry: ID, name, audio path, volume, and loop and preload switches.
 */
namespace CombatSystem.Core
{
    public interface IBackgroundMusicConfig
    {
        int ID { get; set; }
        string Name { get; set; }
        string AudioPath { get; set; }
        float Volume { get; set;  }
        bool UseLoop { get; set; }
        bool UsePreLoad { get; set; }
    }
}
