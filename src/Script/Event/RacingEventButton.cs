/*
 * Runs an event's menu button with three countdown timers. One runs to the event's end, and each
 * subclass stores its time left on the shared event view model. One runs to the event's start, and
 * one runs until the button should stop being shown. Init reads the show, wait and complete states
 * from the event view model and applies them in that order. Event times are seconds and are
 * multiplied by 1000 before they reach the timers.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class EventButton
{
    private GameObject go;
    private Image icn;
    private GameObject goNotify;
    private TMP_Text txtTime;
    private NormalTimeListener baseEventWaitTime = new NormalTimeListener();
    private NormalTimeListener baseEventTime = new NormalTimeListener();
    private NormalTimeListener baseEventEndShowTime = new NormalTimeListener();

    private Material disableMat;
    private Material normalMat;

    private Button btn;
    private BaseEventModel baseEvent;
    private long curTimeLeft;

    private bool IsDestroy;

    /// <summary>
    /// The GameObject needs children named icn_btn, icn_notify and txt_time; if one is missing,
    /// Find returns null and the next call throws.
    /// </summary>
    public EventButton(GameObject gameObject, BaseEventModel baseEvent, Material disableMat, Material normalMat)
    {
        go = gameObject;
        icn = go.transform.Find("icn_btn").GetComponent<Image>();
        goNotify = go.transform.Find("icn_notify").gameObject;
        txtTime = go.transform.Find("txt_time").GetComponent<TMP_Text>();
        btn = go.GetComponent<Button>();

        this.normalMat = normalMat;
        this.disableMat = disableMat;
        // Starts at -1 so that the first countdown tick writes the label.
        curTimeLeft = -1;
        this.baseEvent = baseEvent;
        IsDestroy = false;
    }

    protected abstract void SetTimeLeft(long timeLeft);

    private void SetShow(bool isShow)
    {
        if (go == null) return;
        go.SetActive(isShow);

        if (isShow)
        {
            long curUtcTs = TimeUtil.ToTimestamp(DateTime.UtcNow) / 1000;
            // ShowTimeEnd is a Unix time in seconds. Its distance from now is turned into
            // milliseconds, and when it runs out the button hides itself.
            baseEventEndShowTime.StartSub((baseEvent.ShowTimeEnd - curUtcTs) * 1000);
            baseEventEndShowTime.EndListener = () =>
            {
                SetShow(false);
            };
        }
    }

    private void SetWait(bool isWait)
    {
        // After OnDestroy, a wait timer that fires late returns here without touching the UI.
        if (IsDestroy) return;
        // While waiting, the icon is greyed, the button disabled and the countdown shown; at
        // DateTimeStart the timer calls SetWait(false), which undoes all three.
        icn.material = isWait ? disableMat : normalMat;
        btn.interactable = !isWait;
        txtTime.gameObject.SetActive(isWait);
        long curUtcTs = TimeUtil.ToTimestamp(DateTime.UtcNow) / 1000;

        if (isWait)
        {
            baseEventWaitTime.StartSub((baseEvent.DateTimeStart - curUtcTs) * 1000);
            baseEventWaitTime.EndListener = () =>
            {
                SetWait(false);
            };
            baseEventWaitTime.UpdateProgressListener = (float progress, long timeLeft) =>
            {
                // The label is rebuilt only when the time left changes. Days are DayOfYear minus
                // one and appear only when above zero; hours, minutes and seconds are padded to
                // two digits.
                if (curTimeLeft != timeLeft)
                {
                    DateTime timeServer = TimeUtil.ToDateTime(timeLeft);
                    TimeSpan time = timeServer.TimeOfDay;
                    string day = (timeServer.DayOfYear - 1) > 0 ? $"{timeServer.DayOfYear - 1} day(s)" : "";
                    string str = $"{day}{time.Hours:00}:{time.Minutes:00}:{time.Seconds:00}";
                    txtTime.text = $"Open in <color=green>{str}";
                }
                curTimeLeft = timeLeft;
            };
        }
    }

    private void SetComplete(bool isComplete)
    {
        if (isComplete)
        {
            // On a completed event, the notify badge shows until the reward is claimed.
            bool isShowNotify = !baseEvent.claimed;
            goNotify.SetActive(isShowNotify);
        }
        else
        {
            btn.gameObject.SetActive(true);
        }
    }

    public void Init()
    {
        var viewModel = APIManager.Data.EventViewModel;
        bool isShowing = viewModel.IsShowingEvent(baseEvent);
        bool isWaiting = viewModel.IsWaitingEvent(baseEvent);
        bool isComplete = viewModel.IsCompleteEvent(baseEvent);

        //Sub Events
        if (baseEvent != null)
        {
            var currentEvent = APIManager.Data.EventViewModel;
            long curUtcTs = TimeUtil.ToTimestamp(DateTime.UtcNow) / 1000;
            baseEventTime.StartSub((baseEvent.DateTimeEnd - curUtcTs) * 1000);
            baseEventTime.UpdateProgressListener = (float progress, long timeLeft) =>
            {
                SetTimeLeft(timeLeft);
            };
        }

        SetShow(isShowing);
        SetWait(isWaiting);
        // Completion is applied only to a button that is shown.
        if (isShowing) SetComplete(isComplete);
    }

    public void OnDestroy()
    {
        baseEventWaitTime?.UnSub();
        baseEventTime?.UnSub();
        IsDestroy = true;
    }
}

public class RacingEventButton : EventButton
{
    public RacingEventButton(GameObject gameObject, BaseEventModel baseEvent, Material disableMat, Material normalMat) : base(gameObject, baseEvent, disableMat, normalMat)
    {
    }

    protected override void SetTimeLeft(long timeLeft)
    {
        // Each subclass differs only in which view model field receives the event's time left.
        APIManager.Data.EventViewModel.RaceTimeLeft = timeLeft;
    }
}
public class SurvivalEventButton : EventButton
{
    public SurvivalEventButton(GameObject gameObject, BaseEventModel baseEvent, Material disableMat, Material normalMat) : base(gameObject, baseEvent, disableMat, normalMat)
    {
    }

    protected override void SetTimeLeft(long timeLeft)
    {
        APIManager.Data.EventViewModel.SurvivalTimeLeft = timeLeft;
    }
}
