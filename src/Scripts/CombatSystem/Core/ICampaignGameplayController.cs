/*
 * Gameplay controller that also updates, adding read-only access to the dungeon session, its state
 * and the player session.
 */
namespace CombatSystem.Core
{
    public interface ICampaignGameplayController : IGamePlayController, IUpdate
    {
        IDungeonPlayerSession DungeonPlayerSession { get; }
        IDungeonSessionState DungeonSessionState { get; }
        IDungeonSession DungeonSession { get; }
    }
}
