/*
 * Properties for the guild quest window. The constructor sets the header bar's title and buttons,
 * and the back action posts an OpenWindow event for the guild window.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GuildQuestWindowProperties : BaseMenuWindowProperties
{
    public string guildId;
    public List<GuildQuestData> questDatas;

    public GuildQuestWindowProperties()
    {
        HeaderBarWindowName = "Guild Quest";
        ShouldHeaderBarShowOptionButtons = true;
        ShouldHeaderBarShowCurrencyButtons = true;
        ShouldHeaderBarShowWindowName = true;
        ShouldHeaderBarShowButtonBack = true;
        OnBackAction = OnClickBack;
    }
    
    private void OnClickBack()
    {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow,
            new OpenWindowEventData(UINameType.GuildWindow));
    }
}
