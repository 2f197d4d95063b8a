/*
 * Maps a theme ID to a prop shadow color that is stored as a string.
 */
namespace LevelEditor.Core
{
    public interface IPropShadowColorConfig
    {
        int ThemeID { get; set; }
        string Color { get; set; }
    }
}
