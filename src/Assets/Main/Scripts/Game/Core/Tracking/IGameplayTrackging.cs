/*
 * Holds tracking data for a play and records it.
 */
namespace CombatSystem.Core
{
    public interface IGameplayTracking
    {
        IGameplayTrackingData Data { get; }
        
        
        void Record();
    }
}
