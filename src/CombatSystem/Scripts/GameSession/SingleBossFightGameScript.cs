/*
 * Game session for a single boss fight. It keeps its parent's start countdown and death handling,
 * and overrides the level-cleared hook with an empty body.
 */
using CombatSystem.Core;
using CombatSystem.GamePlay;
using CombatSystem.Inventory;
using CombatSystem.Manager;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class SingleBossFightGameScript : NormalGameScript
    {
        public SingleBossFightGameScript(IGamePlayController gameController, IDungeonPlayerSession dungeonPlayerSession,
            IGameControllerStates gameControllerStates, IDungeonSession dungeonSession)
            : base(gameController, dungeonPlayerSession, gameControllerStates, dungeonSession)
        {
        }

        public override void OnLevelCleared()
        {
        }
    }
}
