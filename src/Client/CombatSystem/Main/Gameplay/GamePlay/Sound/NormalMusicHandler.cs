/*
 * Looks up a gameplay music theme from ContentManager and plays its running, victory or defeat
 * track through BGMManager. LoadMusicConfig must run first: until it stores a theme, or if the
 * lookup gives null, the three play methods return without playing. Stopping goes to BGMManager
 * regardless.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class NormalMusicHandler : AMusicHandler
    {
        private IGameplayMusicThemeConfig musicThemeConfig;
        public override void LoadMusicConfig(int musicConfigID)
        {
            // Each call replaces the stored theme, so later play calls use the latest config ID.
            musicThemeConfig = ContentManager.Instance.GetGameplayMusicThemeConfig(musicConfigID);
        }

        public override void PlayGameResultDefeatBackgroundMusic()
        {
            if (musicThemeConfig == null)
            {
                return;
            }
            BGMManager.Instance.PlayBGMusic(musicThemeConfig.DefeatMusicThemeConfigID);
        }

        public override void PlayGameRunningBackgroundMusic()
        {
            if (musicThemeConfig == null)
            {
                return;
            }
            BGMManager.Instance.PlayBGMusic(musicThemeConfig.BackgroundThemeMusicConfigID);
        }

        public override void PlayGameResultVictoryBackgroundMusic()
        {
            if (musicThemeConfig == null)
            {
                return;
            }
            BGMManager.Instance.PlayBGMusic(musicThemeConfig.VictoryMusicThemeConfigID);
        }

        public override void StopPlayBackgroundMusic()
        {
            BGMManager.Instance.StopPlayingBGMusic();
        }
    }
}
