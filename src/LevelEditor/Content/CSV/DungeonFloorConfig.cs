/*
 * Serializable record for one dungeon floor. It holds a theme, a monster level, map IDs, a game
 * script string and account experience.
 */
using CombatSystem.Core;
using LevelEditor.Core;
using System;

namespace LevelEditor.Content.CSV
{
    [Serializable]
    public class DungeonFloorConfig : IDungeonFloorConfig
    {
        public int ID { get; set; }
        public int DungeonID { get; set; }
        public string Note { get; set; }
        public int ThemeID { get; set; }
        /// <summary>
        /// MonsterLevel is unsigned, so it cannot hold a negative level.
        /// </summary>
        public uint MonsterLevel { get; set; }
        public int[] MapIDs { get; set; }
        public string GameScript { get; set; }
        public int AccountExp { get; set; }
    }
}
