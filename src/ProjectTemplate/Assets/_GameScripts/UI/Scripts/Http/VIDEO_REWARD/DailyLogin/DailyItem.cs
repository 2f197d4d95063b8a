/*
 * Shows one day cell of a weekly login calendar. SetData writes the day label, highlights the
 * current day, fills the reward cell by item type and sets its claimed mark. When showNextTime is
 * set, it starts a countdown to the next local midnight, which Update lowers each frame and prints
 * as hours and minutes. Clicks are passed to whatever callback was assigned to onClick.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DailyItem : MonoBehaviour
{
    public Action onClick;
    
    /// <summary>
    /// {0} receives dayInWeek, so day 3 shows "Day 3".
    /// </summary>
    [SerializeField] private string textDailyFormat = "Day {0}";

    [SerializeField] private TMP_Text textDaily;
    [SerializeField] private Button button;
    [SerializeField] private RewardCell rewardItem;
    [SerializeField] private GameObject highlightObject;
    [SerializeField] private GameObject clockHolder;
    [SerializeField] private TMP_Text textClock;

    private float nextTimeRemain;
    private bool isShowNextTime;

    private void Start()
    {
        button.onClick.AddListener(OnButtonClicked);
    }

    private void Update()
    {
        if (!isShowNextTime) return;
        
        // Clamped at zero, so the clock stops at "0h 0m" instead of going negative.
        nextTimeRemain = Mathf.Max(nextTimeRemain - Time.deltaTime, 0);
        ShowClock(nextTimeRemain);
    }

    public void SetData(int dayInWeek, int currentDayInWeek, DailyRewardItemInfo.ItemType itemType, int id, int rarity, bool showNextTime, int count = 0, bool isClaim = false)
    {
        textDaily.text = string.Format(textDailyFormat, dayInWeek);
        highlightObject?.SetActive(dayInWeek == currentDayInWeek);
        switch (itemType)
        {
            case DailyRewardItemInfo.ItemType.equipment:
                rewardItem.InitEquip(id, rarity);
                break;
            case DailyRewardItemInfo.ItemType.item:
                rewardItem.InitGameItem(id, count);
                break;
            case DailyRewardItemInfo.ItemType.hero:
                rewardItem.InitHero(id);
                break;
        }
        // An ItemType outside the three cases leaves the cell's previous content, but the claimed
        // mark is still set.
        rewardItem.SetClaim(isClaim);

        if (clockHolder != null) clockHolder.SetActive(showNextTime);
        isShowNextTime = showNextTime;

        if (isShowNextTime)
        {
            var localTomorrowMidnight = DateTime.Now.AddDays(1).Date; // 00:00:00 of next day local
            // Measured against the device clock. For example, at 21:15:30 this gives 9870 seconds,
            // which shows as "2h 44m".
            nextTimeRemain = (float)(localTomorrowMidnight - DateTime.Now).TotalSeconds;
        }
    }

    private void ShowClock(float seconds)
    {
        TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);
        if (textClock != null)
        {
            // Hours leaves out whole days, and the countdown starts below 24 hours; seconds are
            // not shown.
            textClock.text = string.Format("{0}h {1}m", timeSpan.Hours, timeSpan.Minutes);
        }
    }

    private void OnButtonClicked()
    {
        onClick?.Invoke();
    }
}
