/*
 * Racing event window that picks its starting panel: the result panel once the event has ended,
 * the main panel on the first opening, and the leaderboard after that.
 */
using System;
using UI;

public class RacingEventPopup : BaseEventWindow
{
    protected override void Init()
    {
        panelLeaderboar.Close();
        panelInfo.Close();
        var eventModel = APIManager.Data.EventViewModel.GetRacing();
        var timeNow = TimeUtil.ToTimestamp(DateTime.UtcNow) / 1000;
        //True IF EVENT FINISH
        if (timeNow > eventModel.DateTimeEnd)
        {
            panelMain.Close();
            panelResult.Open();
            return;
        }
        else
        {
            // MainMenuWindow.racingShowed is static, so once it is set every later opening goes
            // straight to the leaderboard.
            if (!MainMenuWindow.racingShowed)
            {
                panelMain.Open();
                panelResult.Close();
                MainMenuWindow.racingShowed = true;
            }
            else
            {
                panelMain.Close();
                panelLeaderboar.Open();
            }
        }
    }

    /// <summary>
    /// Refreshes the racing leaderboard before invoking complete; on failure complete is not
    /// called.
    /// </summary>
    protected async override void LetgoClicked(Action complete)
    {
        try
        {
            this.ShowApiLoadingScreen(true);
            await APIManager.Data.EventViewModel.GetEventLeaderboard(APIGame.RaceEvent);
            this.HideApiLoadingScreen();
            complete.Invoke();
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }
}
