/*
 * Per-game script updated through IUpdate, with access to controller, sessions and state, reacting
 * to character death, level clear and failure, and disposed afterwards.
 */
namespace CombatSystem.Core
{
    public interface IGameScript : IUpdate
    {
        IGamePlayController GameController { get; }
        IDungeonPlayerSession DungeonPlayerSession { get; }
        IGameControllerStates GameControllerStates { get; }
        IDungeonSession DungeonSession { get; }
        void OnCharacterDie(ICharacterDieParameter parameter);
        void Dispose();
        void OnLevelCleared();
        void OnGameFailed();
    }
}
