/*
 * Exposes a LevelEditor adventure config through AdventureConfig and accepts a new one through
 * SetAdventureConfig.
 */
namespace CombatSystem.Core
{
    public interface IAdventureSession
    {
        LevelEditor.Core.IAdventureConfig AdventureConfig { get; }
        
        void SetAdventureConfig(LevelEditor.Core.IAdventureConfig config);
    }
}
