/*
 * Editor-made asset linking one gameplay music theme ID to three other config IDs, for background,
 * victory and defeat music. It stores the IDs only and does not resolve them.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Content.Scriptable
{
    [CreateAssetMenu(fileName = "NewGameplayMusicThemeConfig", menuName = "ScriptableContent/BGM/ScriptableGameplayMusicThemeConfig", order = 0)]
    public class ScriptableGameplayMusicThemeConfig : ScriptableObject, IGameplayMusicThemeConfig
    {
        [field: SerializeField] public int ID { get; set; }
        [field: SerializeField] public int BackgroundThemeMusicConfigID  { get; set; }
        [field: SerializeField] public int VictoryMusicThemeConfigID  { get; set; }
        [field: SerializeField] public int DefeatMusicThemeConfigID  { get; set; }
    }
}
