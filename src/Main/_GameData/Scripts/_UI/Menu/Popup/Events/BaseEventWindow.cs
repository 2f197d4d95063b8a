/*
 * Base event window that owns the main, leaderboard, result and info panels. Closing any of the
 * first three closes the window, and the leaderboard's info button opens the info panel. Setting
 * properties only runs the subclass's Init, which decides which panel shows.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public abstract class BaseEventWindow : BaseMainMenuWindow<BaseEventWindowProperties>
{
    [SerializeField] protected BaseEventMainPanel panelMain;
    [SerializeField] protected BaseEventLeaderboardPanel panelLeaderboar;
    [SerializeField] protected BaseEventResultPanel panelResult;
    [SerializeField] protected BaseEventInfoPanel panelInfo;

    protected abstract void Init();
    protected abstract void LetgoClicked(Action complete);
    protected override void AddListeners()
    {
        base.AddListeners();
        panelMain.OnClose.AddListener(CloseClicked);
        panelResult.OnClose.AddListener(CloseClicked);
        panelLeaderboar.OnClose.AddListener(CloseClicked);
        panelLeaderboar.OnInfo.AddListener(InfoClicked);

    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        panelMain.OnClose.RemoveAllListeners();

    }

    /// <summary>
    /// The props argument is ignored; only Init runs.
    /// </summary>
    protected override void OnSetProperties(BaseEventWindowProperties props)
    {
        Init();

    }

    private void CloseClicked()
    {
        UI_Close();
    }

    private void InfoClicked()
    {
        panelInfo.Open();
    }
}

/// <summary>
/// Window properties that hide the header bar's name, currency, option and back buttons.
/// </summary>
[Serializable]
public class BaseEventWindowProperties : BaseMenuWindowProperties
{
    public BaseEventWindowProperties()
    {
        this.HeaderBarWindowName = null;

        this.ShouldHeaderBarShowCurrencyButtons = false;
        this.ShouldHeaderBarShowOptionButtons = false;
        this.ShouldHeaderBarShowWindowName = false;
        this.ShouldHeaderBarShowButtonBack = false;
    }
}
