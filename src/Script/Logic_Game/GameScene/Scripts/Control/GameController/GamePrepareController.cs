/*
 * A Unity component that exposes dungeon, floor, map and spawning-area settings through
 * IGamePrepareController. Other code can read these properties, but only this class can set them.
 */
using System;
using Battle_System;
using LevelEditor.Core;
using UnityEngine;
using CombatSystem.Core;

namespace CombatSystem.GamePlay
{
    public class GamePrepareController : MonoBehaviour, IGamePrepareController
    {
        public IDungeonConfig DungeonConfig { get; private set; }
        public IDungeonFloorConfig DungeonFloorConfig { get; private set; }
        /// <summary>
        /// Unlike the other properties, which hold config objects, this one holds a plain integer
        /// ID.
        /// </summary>
        public int RandomizedMapID { get; private set; }
        public ILevelMapConfig LevelMapConfig { get; private set; }
        public ILevelSpawningAreaConfig[] SpawningAreaConfigs { get; private set; }

        public void Initialize(Action callback)
        {
        }
    }
}
