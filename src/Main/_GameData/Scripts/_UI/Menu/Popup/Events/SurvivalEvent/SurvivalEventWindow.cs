using System;

/// The survival event popup (opened by the MainMenuWindow survival button once the event's leaderboard is fetched):
/// intro the first time, then the leaderboard; the result page once the event has ended.
public class SurvivalEventWindow : BaseEventWindow
{
    protected override void Init()
    {
        panelLeaderboar.Close();
        panelInfo.Close();
        var eventModel = APIManager.Data.EventViewModel.GetSurvival();
        var timeNow = TimeUtil.ToTimestamp(DateTime.UtcNow) / 1000;
        if (eventModel == null || timeNow > eventModel.DateTimeEnd)
        {
            panelMain.Close();
            panelResult.Open();
            return;
        }

        panelResult.Close();
        if (!MainMenuWindow.survivalShowed)
        {
            panelMain.Open();
            MainMenuWindow.survivalShowed = true;
        }
        else
        {
            panelMain.Close();
            panelLeaderboar.Open();
        }
    }

    protected override async void LetgoClicked(Action complete)
    {
        try
        {
            this.ShowApiLoadingScreen(true);
            await APIManager.Data.EventViewModel.GetEventLeaderboard(APIGame.SurvivalEvent);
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
