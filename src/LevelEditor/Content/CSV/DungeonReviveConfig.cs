/*
 * Revive rules for a dungeon: a maximum revive count, a wait time, and health percents for free
 * and paid revives. It also holds an array of per-item revive settings.
 */
using LevelEditor.Core;

namespace LevelEditor.Content.CSV
{
    public class DungeonReviveConfig : IDungeonReviveConfig
    {
        public int ID { get; set; }
        public int MaxReviveTime { get; set; }
        public float WaitTime { get; set; }
        public float FreeReviveHealthPercent { get; set; }
        public float PayReviveHealthPercent { get; set; }

        public DungeonReviveItemConfig[] ReviveItemsConfig { get; set; }
    }
}
