/// <summary>
/// The personal leaderboard window properties
/// </summary>
[System.Serializable]
public class PersonalLeaderboardWindowProperties : BaseMenuWindowProperties
{
    /// <summary>
    /// Sets up the header bar: window title and back button shown, currency and option buttons
    /// hidden.
    /// </summary>
    public PersonalLeaderboardWindowProperties()
    {
        HeaderBarWindowName = "Leaderboard";
        ShouldHeaderBarShowCurrencyButtons = false;
        ShouldHeaderBarShowOptionButtons = false;
        ShouldHeaderBarShowWindowName = true;
        ShouldHeaderBarShowButtonBack = true;
        OnBackAction = OnClickBack;
    }
    /// <summary>
    /// The back button posts an OpenWindow event requesting the main menu window.
    /// </summary>
    private void OnClickBack()
    {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.MainMenuWindow));
    }
}
