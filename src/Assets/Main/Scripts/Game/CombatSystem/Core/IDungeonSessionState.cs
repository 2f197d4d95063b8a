/*
 * Identifies the dungeon and submits a game's result, highest floor and mode asynchronously.
 */
using System.Threading.Tasks;

namespace CombatSystem.Core
{
    public interface IDungeonSessionState
    {
        int DungeonID { get; }
        Task<DungeonGameModel> SubmitGameResult(int gameId, int highestFloor, TypeModeGame modeGame);
    }
}
