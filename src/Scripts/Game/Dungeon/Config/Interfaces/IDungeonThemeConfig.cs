/*
 * Describes a dungeon theme as an ID with a name.
 */
namespace LevelEditor.Core
{
    public interface IDungeonThemeConfig
    {
        int ID { get; set; }
        string Name { get; set; }
    }
}
