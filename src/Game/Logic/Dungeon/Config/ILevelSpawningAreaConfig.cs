/*
 * Describes a spawning area row within a spawning group: a spawn count, monster IDs and NPC types,
 * plus a note.
 */
namespace LevelEditor.Core
{
    public interface ILevelSpawningAreaConfig
    {
        int SpawningGroupID { get; set; }
        int SpawningAreaID { get; set; }
        string Note { get; set; }
        int SpawningNum { get; set; }
        int[] MonsterIDs { get; set; }
        int[] NpcTypes { get; set; }
    }
}
