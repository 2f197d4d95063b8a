/*
 * Hosts the daily-reward list. Init spawns one DailyRewardItem per day entry and subscribes to
 * each row's claim event. A claim sends the row's day to the server and fetches the full list
 * again. It then refreshes that row, opens the reward-collected popup with the row's rewards and
 * recomputes the tab notification from the fresh list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DailyRewardPanel : APanel
{
    [SerializeField]
    private DailyRewardItem dailyRewardItem;
    [SerializeField] private Transform itemContainer;
    [SerializeField] private QuestWindowTab tab;

    /// <summary>
    /// Rows are spawned only on the first Init call; later calls and their data are ignored.
    /// </summary>
    private bool isInit;
    
    public List<DayRewardData> DayRewardDatas { get; set; }

    public void Init(List<DayRewardData> dayRewardDatas)
    {
        if (isInit) return;
        isInit = true;
        DayRewardDatas = dayRewardDatas;
        foreach (var item in DayRewardDatas)
        {
            var temp = Instantiate(dailyRewardItem, itemContainer);
            temp.Init(item);
            temp.gameObject.SetActive(true);
            temp.OnClaimClick.AddListener(RewardClaimClick);
        }
    }

    /// <summary>
    /// This handler is async void, so exceptions from the awaited calls have to be caught here;
    /// they are shown through ShowException.
    /// </summary>
    private async void RewardClaimClick(DailyRewardItem item)
    {
        try
        {
            this.ShowApiLoadingScreen();
            await APIManager.Data.DailyRewardViewModel.ClaimDailyRewardData(item.Day);
            // The whole list is fetched again after the claim, so both the row and the
            // notification use the server's latest state.
            var results = await APIManager.Data.DailyRewardViewModel.GetDailyRewardData();
            this.HideApiLoadingScreen();

            // Update
            var newDayRewardData = results.daily_rewards.Find(x => x.day == item.Day);
            if (newDayRewardData != null)
            {
                item.UpdateState(newDayRewardData);
            }

            // Reward Popup
            var newProperties = new RewardCollectedPopupProperties(item.ItemReward, item.EquipReward, item.HeroReward);
            // The popup lists the rewards the row collected in Init, not anything from the
            // refreshed data.
            var eventData = new OpenWindowEventData(UINameType.RewardCollectedPopup, newProperties);
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, eventData);

            SetNotify(results.daily_rewards);
        }
        catch (Exception e)
        {
            this.ShowException(e);
        }
    }

    public void SetNotify(List<DayRewardData> dayRewardDatas)
    {
        DayRewardDatas = dayRewardDatas;
        SetNotify();
    }

    private void SetNotify()
    {
        if (DayRewardDatas == null) return;

        var haveNotify = false;
        foreach (var dayRewardData in DayRewardDatas)
        {
            // The tab shows a notification if any day is claimable and not yet claimed; the loop
            // stops at the first match.
            if (dayRewardData.can_claim && !dayRewardData.claimed)
            {
                haveNotify = true;
                break;
            }
        }

        tab.SetHaveNotification(haveNotify);
    }
}
