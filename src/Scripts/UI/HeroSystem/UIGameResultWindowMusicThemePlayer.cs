/*
 * Plays one background track when the game result window finishes its transition after a win and
 * another after a loss. RequireComponent keeps a GameResultWindow on the same GameObject.
 */
using CombatSystem.GamePlay;
using deVoid.UIFramework;
using UnityEngine;

[RequireComponent(typeof(GameResultWindow))]
public class UIGameResultWindowMusicThemePlayer : UIMusicThemePlayer
{
    /// <summary>
    /// Track for a loss; a win uses the inherited playMusicConfigID.
    /// </summary>
    [SerializeField] private int playMusicConfigID2 = 1;
    protected override void OnTransitionFinished(IUIScreenController obj)
    {
        var victoryScreen = (GameResultWindow)obj;
        // A null controller returns without playing any music.
        if (victoryScreen == null)
        {
            return;
        }

        if (victoryScreen.GetProperties().didGameWin)
        {
            BGMManager.Instance.PlayBGMusic(playMusicConfigID);
        }
        else
        {
            BGMManager.Instance.PlayBGMusic(playMusicConfigID2);
        }
    }
}
