/*
 * Window for a guild season with four tab toggles; each toggle opens one panel and closes the
 * other three. When properties are set, the title and a lock overlay come from the first guild
 * season in the shared list. A name whose first word contains "Pre" shows the lock and makes the
 * locked canvas group non-interactive.
 */
using System;
using System.Collections.Generic;
using Lean.Gui;
using TMPro;
using UnityEngine;

[Serializable]
public class GuildSeasonWindowProperties : deVoid.UIFramework.WindowProperties
{
    public bool isEndSeason;
}

public class GuildSeasonWindow : deVoid.UIFramework.AWindowController<GuildSeasonWindowProperties>
{
    [SerializeField] private TMP_Text txtTitle;
    [SerializeField] private List<LeanToggle> listToggleTab;

    [SerializeField] private GameObject objLock;
    [SerializeField] private CanvasGroup canvasLock;

    [SerializeField] private OverviewGuildSeasonPanel panelOverview;
    [SerializeField] private LeaderboardGuildSeasonPanel panelLeaderboard;
    [SerializeField] private RewardGuildSeasonPanel panelRewardInfo;
    [SerializeField] private ActivityGuildSeasonPanel panelActivity;

    private ViewModelFetch<List<GuildSeasonDataModel>> VmGuildSeason => APIManager.Data.VmListGuildSeason;

    protected override void AddListeners()
    {
        base.AddListeners();
        foreach (var toggle in listToggleTab)
        {
            // Every toggle starts off with a single OnChangeTab listener. Start then turns on the
            // first toggle, which opens the overview.
            toggle.TurnOff();
            toggle.OnOn.RemoveAllListeners();
            toggle.OnOn.AddListener(OnChangeTab);
        }
    }

    void Start()
    {
        listToggleTab[0].TurnOn();
    }

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();

        txtTitle.text = $"Guild {VmGuildSeason.Value[0].name}".ToUpper();
        // Splitting the season name can throw, for example when the name is null; the error is
        // reported and the lock state is left as it was.
        try
        {
            bool isPreSeason = APIManager.Data.VmListGuildSeason.Value[0].name.Split(' ')[0].Contains("Pre");
            canvasLock.interactable = !isPreSeason;
            objLock.SetActive(isPreSeason);
        }
        catch (Exception e)
        {
            e.ShowException();
        }
    }

    private void OnChangeTab()
    {
        // The toggle's position in listToggleTab picks the panel: 1 is rewards, 2 is leaderboard
        // and 3 is activity. Index 0, or -1 when no toggle is on, falls to the overview, which
        // receives isEndSeason.
        int id = listToggleTab.FindIndex((x) => x.On);
        switch (id)
        {
            case 1:
                panelRewardInfo.Open();
                panelActivity.Close();
                panelLeaderboard.Close();
                panelOverview.Close();
                break;
            case 2:
                panelLeaderboard.Open();
                panelOverview.Close();
                panelRewardInfo.Close();
                panelActivity.Close();
                break;
            case 3:
                panelActivity.Open();
                panelOverview.Close();
                panelLeaderboard.Close();
                panelRewardInfo.Close();
                break;
            default:
                panelOverview.OpenWithParam(Properties.isEndSeason);
                panelRewardInfo.Close();
                panelLeaderboard.Close();
                panelActivity.Close();
                break;
        }
    }

    public void OnClickGuide()
    {
        this.ShowWindow(UINameType.GuideGuildSeasonWindow);
    }
}
