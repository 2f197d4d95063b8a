/*
 * One spawning area within a spawning group. It holds a note, a spawn count, and arrays of monster
 * IDs and NPC type values.
 */
using LevelEditor.Core;

namespace LevelEditor.Content.CSV
{
    public class LevelSpawningAreaConfig : ILevelSpawningAreaConfig
    {
        public int SpawningGroupID { get; set; }
        public int SpawningAreaID { get; set; }
        public string Note { get; set; }
        public int SpawningNum { get; set; }
        public int[] MonsterIDs { get; set; }
        public int[] NpcTypes { get; set; }
    }
}
