/*
 * Base class for an event's leaderboard page. Awake wires the close and info buttons to the
 * OnClose and OnInfo events, and the play button to the subclass's PlayClickedAsync. Open runs the
 * subclass's OnInit before leaderboardExtraData.Init, so a subclass can configure that data first.
 * Update redraws the countdown from timeLeft.
 */
using System;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// The leaderboard page of an event window: time left, plays left, play cost and the player's rank and reward.
public abstract class BaseEventLeaderboardPanel : APanel
{
    public UnityEngine.Events.UnityEvent OnClose;
    public UnityEngine.Events.UnityEvent OnInfo;
    [SerializeField] protected Button btnClose;
    [SerializeField] protected Button btnInfo;
    [SerializeField] protected Button btnPlay;
    [SerializeField] protected TMP_Text txtTimeleft;
    [SerializeField] protected TMP_Text txtProgress;
    [SerializeField] protected TMP_Text txtCost;
    [SerializeField] protected Image imgCurrency;
    [SerializeField] protected LeaderboardExtraData leaderboardExtraData;
    /// <summary>
    /// This starts at -1, so the first Update draws the countdown unless timeLeft is also -1.
    /// </summary>
    protected long curTimeleft = -1;

    protected abstract long timeLeft { get; }
    protected abstract void OnInit();
    protected abstract void PlayClickedAsync();

    private void Awake()
    {
        btnClose.onClick.AddListener(CloseClicked);
        btnInfo.onClick.AddListener(InfoClicked);
        btnPlay.onClick.AddListener(PlayClickedAsync);
    }

    private void OnDestroy()
    {
        btnClose.onClick.RemoveAllListeners();
        btnInfo.onClick.RemoveAllListeners();
        btnPlay.onClick.RemoveAllListeners();
        OnClose.RemoveAllListeners();
        OnInfo.RemoveAllListeners();
    }

    public override void Open()
    {
        base.Open();
        OnInit();
        leaderboardExtraData.Init();
    }

    private void Update()
    {
        // The text is rebuilt only when timeLeft changes. The day count is DayOfYear minus one of
        // the converted value, and the rest is its time of day. For example, DayOfYear 3 at
        // 05:04:03 shows "2 day(s)05:04:03", and DayOfYear 1 shows just "05:04:03".
        if (curTimeleft != timeLeft)
        {
            DateTime endAt = TimeUtil.ToDateTime(timeLeft);
            TimeSpan ts = endAt.TimeOfDay;
            var day = endAt.DayOfYear - 1 > 0 ? $"{endAt.DayOfYear - 1} day(s)" : "";
            txtTimeleft.text = $"{day}{ts.Hours:00}:{ts.Minutes:00}:{ts.Seconds:00}";
        }
        curTimeleft = timeLeft;
    }

    /// <summary>
    /// This is async void, so callers do not wait for it. A missing item or loader leaves the icon
    /// as it is, and a failed load is only logged.
    /// </summary>
    protected async void SetCurrencyIcon(int itemId)
    {
        var item = ContentManager.Instance != null ? ContentManager.Instance.GetGameItem(itemId) : null;
        if (item == null || GraphicLoader.Instance == null) return;
        try
        {
            var sprite = await GraphicLoader.Instance.LoadSpriteAsync(item.IconPath);
            if (sprite != null && imgCurrency != null) imgCurrency.sprite = sprite;
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[{GetType().Name}] currency icon of {itemId}: {e.Message}");
        }
    }

    private void CloseClicked()
    {
        OnClose?.Invoke();
    }

    private void InfoClicked()
    {
        OnInfo?.Invoke();
    }
}
