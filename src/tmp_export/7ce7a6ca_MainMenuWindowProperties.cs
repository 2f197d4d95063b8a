/*
 * Carries the options for opening the main menu: whether to show the beginner daily reward, a
 * daily login callback, and header bar settings with no window name and both button groups shown.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using CombatSystem.GamePlay;


[System.Serializable]
public class MainMenuWindowProperties : BaseMenuWindowProperties
{

    public bool showBeginnerDailyReward;
    public System.Action onOpenDailyLogin;

    public MainMenuWindowProperties(bool showBeginnerDailyReward, System.Action onOpenDailyLogin)
    {
        this.onOpenDailyLogin = onOpenDailyLogin;
        this.showBeginnerDailyReward = showBeginnerDailyReward;

        HeaderBarWindowName = null;
        ShouldHeaderBarShowCurrencyButtons = true;
        ShouldHeaderBarShowOptionButtons = true;
    }
}
