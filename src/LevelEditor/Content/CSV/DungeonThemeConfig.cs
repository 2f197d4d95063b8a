/*
 * Minimal theme record pairing a theme ID with its name.
 */
using LevelEditor.Core;

namespace LevelEditor.Content.CSV
{
    public class DungeonThemeConfig : IDungeonThemeConfig
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
