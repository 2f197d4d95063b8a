/*
 * Initialises the map for a dungeon and floor asynchronously and exposes the built data and
 * controller.
 */
using System.Threading.Tasks;
using LevelEditor.Core;

namespace CombatSystem.Core
{
    public interface IGameMapHandler
    {
        IMapBuiltData BuiltMapData { get; }
        IGameMapController GameMapController { get; }
        Task InitializeMapAsync(int selectedDungeonID, int currentDungeonFloor);
    }
}
