/*
 * Abstract base for dungeon state that exposes the dungeon ID and submits a game result as an
 * awaitable task.
 */
using System.Threading.Tasks;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public abstract class ADungeonSessionState : MonoBehaviour, IDungeonSessionState
    {
        public abstract int DungeonID { get; }

        public abstract Task<DungeonGameModel> SubmitGameResult(int gameId, int highestFloor, TypeModeGame modeGame);
    }
}
