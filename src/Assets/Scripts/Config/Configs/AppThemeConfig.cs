using UnityEngine;

/// Backgrounds of the loading screens and the main menu.
[CreateAssetMenu(fileName = "AppThemeConfig", menuName = "ScriptableContent/AppThemeConfig")]
public class AppThemeConfig : SingletonScriptableObject<AppThemeConfig>
{
    public Sprite loadingBackground;
    public Sprite mainmenuBackground;
}
