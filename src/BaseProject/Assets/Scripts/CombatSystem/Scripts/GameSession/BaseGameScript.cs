/*
 * Base game-session script that stores the controller, player session, controller states and
 * dungeon session it is given. It offers empty virtual hooks for character death, per-frame
 * update, disposal, level clear and game failure, and subclasses override only the hooks they
 * need. The protected setters let subclasses replace the stored references.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class BaseGameScript : IGameScript, IUpdate
    {
        public IGamePlayController GameController { get; protected set; }

        public IDungeonPlayerSession DungeonPlayerSession { get; protected set; }

        public IGameControllerStates GameControllerStates { get; protected set; }
        
        public IDungeonSession DungeonSession { get; protected set; }

        public BaseGameScript(IGamePlayController gameController, IDungeonPlayerSession dungeonPlayerSession,
            IGameControllerStates gameControllerStates, IDungeonSession dungeonSession)
        {
            GameController = gameController;
            DungeonPlayerSession = dungeonPlayerSession;
            GameControllerStates = gameControllerStates;
            DungeonSession = dungeonSession;
        }

        /// <summary>
        /// Every hook is empty here, so calling one on this class has no effect.
        /// </summary>
        public virtual void OnCharacterDie(ICharacterDieParameter parameter)
        {
        }

        public virtual void OnUpdate(float deltaTime)
        {
        }

        public virtual void Dispose()
        {
        }

        public virtual void OnLevelCleared()
        {
        }

        public virtual void OnGameFailed()
        {
        }
    }
}
