/*
 * Configures the guild boss window's header bar with a title, option buttons and a back button.
 * Pressing back posts an OpenWindow event for the guild window rather than only closing this one,
 * so navigation returns to the guild screen.
 */
using System;
using deVoid.UIFramework;
using Firebase.Crashlytics;
using Helper.Logging;
using UnityEngine;
using CombatSystem.Content;
using CombatSystem.Core;
using UnityEngine.SceneManagement;

[Serializable]
public class GuildBossWindowProperties : BaseMenuWindowProperties
{
    public GuildBossData guildBossDatas;
    public string guildId;
    public int guildLevel;
    public int currentTicket;
    public int maxTicket;

    public GuildBossWindowProperties()
    {
        HeaderBarWindowName = "Guild Boss";
        ShouldHeaderBarShowOptionButtons = true;
        ShouldHeaderBarShowWindowName = true;
        ShouldHeaderBarShowButtonBack = true;
        OnBackAction = OnClickBack;
    }

    void OnClickBack()
    {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.GuildWindow));
    }
}
