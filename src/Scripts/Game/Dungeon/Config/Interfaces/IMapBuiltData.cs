/*
 * Bundles a built level scene with its map config and its floor config.
 */
using CombatSystem.GamePlay;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace LevelEditor.Core
{
    public interface IMapBuiltData
    {
        ILevelSceneData LevelSceneData { get;}

        ILevelMapConfig LevelMapConfig { get; }

        IDungeonFloorConfig DungeonFloorConfig { get; }
    }
}
