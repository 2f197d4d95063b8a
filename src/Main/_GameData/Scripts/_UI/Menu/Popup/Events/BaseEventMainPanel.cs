/*
 * Base popup panel for a timed event. Awake binds the close button to raise OnClose and the play
 * button to the subclass's PlayClickedAsync. Open runs the base open, then the subclass's OnInit.
 * Update redraws the countdown whenever timeLeft differs from the cached curTimeleft. Subclasses
 * supply the reward display, the play action and the time source.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Mirai.AWallet;
using System;

public abstract class BaseEventMainPanel : APanel
{
    public UnityEngine.Events.UnityEvent OnClose;
    [SerializeField] protected Button btnClose;
    [SerializeField] protected Button btnLetGo;
    [SerializeField] protected TMP_Text txtTimeleft;
    [SerializeField] protected RewardCell reward;
    [SerializeField] protected Transform containerReward;
    protected List<RewardCell> rewardCells = new List<RewardCell>();
    protected long curTimeleft = -1;

    protected abstract void OnInit();
    protected abstract void PlayClickedAsync();
    protected abstract long timeLeft { get; }

    private void Awake()
    {
        btnClose.onClick.AddListener(CloseClicked);
        btnLetGo.onClick.AddListener(PlayClickedAsync);
    }

    private void OnDestroy()
    {
        btnClose.onClick.RemoveAllListeners();
        btnLetGo.onClick.RemoveAllListeners();
        OnClose.RemoveAllListeners();
    }

    public override void Open()
    {
        base.Open();
        OnInit();
    }

    private void Update()
    {
        // curTimeleft starts at -1, so the first frame draws unless timeLeft is also -1. Days are
        // DayOfYear minus one, so day 3 at 05:04:09 shows "2 day(s)05:04:09".
        if (curTimeleft != timeLeft)
        {
            DateTime endAt = TimeUtil.ToDateTime(timeLeft);
            TimeSpan ts = endAt.TimeOfDay;

            var day = endAt.DayOfYear - 1 > 0 ? $"{endAt.DayOfYear - 1} day(s)" : "";
            txtTimeleft.text = $"{day}{ts.Hours:00}:{ts.Minutes:00}:{ts.Seconds:00}";
        }
        curTimeleft = timeLeft;

        // Once timeLeft is 1000 or less, the panel asks its owner to close through OnClose.
        if (timeLeft <= 1000)//must more than 1seconds
        {
            CloseClicked();
        }
    }

    private void CloseClicked()
    {
        OnClose?.Invoke();
    }

}
