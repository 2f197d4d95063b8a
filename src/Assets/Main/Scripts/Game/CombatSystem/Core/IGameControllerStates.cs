/*
 * Holds the current game state and the local player unit, with setters and a call that removes the
 * player.
 */
namespace CombatSystem.Core
{
    public interface IGameControllerStates
    {
        GameStates CurrentStates { get; }
        IAttackableUnit LocalPlayer { get; }
        void SetCurrentState(GameStates newState);
        void SetLocalPlayer(IAttackableUnit unit);
        void RemoveLocalPlayer();
    }
}
