/*
 * Maps a theme ID to a shadow color stored as a string.
 */
using LevelEditor.Core;

namespace LevelEditor.Content.CSV
{
    public class PropShadowColorConfig : IPropShadowColorConfig
    {
        public int ThemeID { get; set; }
        public string Color { get; set; }
    }
}
