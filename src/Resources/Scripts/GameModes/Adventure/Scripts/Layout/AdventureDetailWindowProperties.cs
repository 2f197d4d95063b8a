/*
 * Holds the menu properties for the adventure detail window: it carries the adventure config and
 * uses its name as the header title. It also turns on the header's currency, option, title and
 * back buttons, and makes back reopen the adventure window.
 */
using System;
using LevelEditor.Core;

[Serializable]
public class AdventureDetailWindowProperties : BaseMenuWindowProperties
{
    public IAdventureConfig adventureConfig;

    public AdventureDetailWindowProperties(IAdventureConfig adventureConfig)
    {
        this.adventureConfig = adventureConfig;
        HeaderBarWindowName = this.adventureConfig.Name;
        ShouldHeaderBarShowCurrencyButtons = true;
        ShouldHeaderBarShowOptionButtons = true;
        ShouldHeaderBarShowWindowName = true;
        ShouldHeaderBarShowButtonBack = true;
        OnBackAction = OnClickBack;
    }

    private void OnClickBack()
    {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.AdventureWindow, null));
    }
}
