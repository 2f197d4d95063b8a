/*
 * Links a music theme to background, victory and defeat music config IDs.
 */
namespace CombatSystem.Core
{
    public interface IGameplayMusicThemeConfig
    {
        int ID { get; }
        int BackgroundThemeMusicConfigID { get; }
        int VictoryMusicThemeConfigID { get; }
        int DefeatMusicThemeConfigID { get; }
    }
}
