/*
 * Abstract base for the game state and local-player holder. Subclasses store the current state and
 * the local player, and Start clears the player.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public abstract class AGameControllerStates : MonoBehaviour, IGameControllerStates
    {
        public abstract GameStates CurrentStates { get; protected set; }

        public abstract IAttackableUnit LocalPlayer { get; }

        public abstract void RemoveLocalPlayer();

        public abstract void SetCurrentState(GameStates newState);

        public abstract void SetLocalPlayer(IAttackableUnit unit);

        /// <summary>
        /// Subclasses that override Start must call base.Start, or the component will not begin
        /// with the local player cleared.
        /// </summary>
        protected virtual void Start()
        {
            SetLocalPlayer(null);
        }
    }
}
