using CombatSystem.Content;
using Helper.Singleton;

/// The result of an event run (racing, survival): floors, damage, time and rewards; there is no retry or hero upgrade
/// from here, only the way back to the main menu.
public class RacingEventGameResultWindow : GameResultWindow
{
    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        buttonRetry.gameObject.SetActive(false);
        buttonUpgradeHero.gameObject.SetActive(false);
        buttonHome.gameObject.SetActive(true);
    }

    protected override void OnHomeClicked()
    {
        if (Properties.goToHomeCallback != null)
        {
            base.OnHomeClicked();
            return;
        }
        Singleton<GameSceneManager>.Instance.LoadScene(new SceneLoadParameters
        {
            SceneType = SceneNameType.MainMenu,
            ShowLoadingScreen = true,
            AutoHideLoadingScreen = false,
        });
    }
}
