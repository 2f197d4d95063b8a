/*
 * Describes one floor of a dungeon: its theme, monster level, candidate map IDs, a game script
 * string and account experience.
 */
namespace LevelEditor.Core
{
    public interface IDungeonFloorConfig
    {
        int ID { get; set; }
        int DungeonID { get; set; }
        string Note { get; set; }
        int ThemeID { get; set; }
        uint MonsterLevel { get; set; }
        int[] MapIDs { get; set; }
        string GameScript { get; set; }
        int AccountExp { get; set; }
    }
}
