/*
 * Adds a first buff count and an ad item name to dungeon config.
 */
namespace LevelEditor.Core
{
    public interface IBossGuildDungeonConfig : IDungeonConfig
    {
        int FirstBuffCount { get; set; }
        string AdItemName { get; set; }
    }
}
