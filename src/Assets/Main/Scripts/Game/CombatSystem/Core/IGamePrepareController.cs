/*
 * Resolves the dungeon, floor, randomized map, map config and spawning areas before a game;
 * Initialize signals completion through its callback.
 */
using LevelEditor;
using LevelEditor.Core;

namespace CombatSystem.Core
{
    public interface IGamePrepareController
    {
        IDungeonConfig DungeonConfig { get; }
        IDungeonFloorConfig DungeonFloorConfig { get; }
        int RandomizedMapID { get; }
        ILevelMapConfig LevelMapConfig { get; }
        ILevelSpawningAreaConfig[] SpawningAreaConfigs { get; }
        
        void Initialize(System.Action callback);
    }
}
