/*
 * Shows a run of daily login rewards, marks the current day and lets the player claim it through
 * the API. OnPropertiesSet copies the supplied DayRewardData into a list, derives the current day,
 * starts a countdown to local midnight and fills the DailyItem slots. Update runs that countdown
 * and, at zero, reloads the data from the server, and the reload calls OnPropertiesSet again.
 * Clicking a claimable day sends a claim, reloads the view, opens a reward popup split into items,
 * equipment and heroes, and refetches the player's info. isRefreshing pauses the countdown while a
 * reload is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CombatSystem.Core;
using CombatSystem.Content;
using deVoid.UIFramework;
using UnityEngine;

[Serializable]
public class DailyLoginPopupProperties : WindowProperties
{
    public IEnumerable<DayRewardData> dailyLoginData;
}

public class DailyLoginPopup : AWindowController<DailyLoginPopupProperties>
{
    [SerializeField] private DailyItem[] dailyItems;

    private int currentDayInWeek;
    private List<DayRewardData> dailyDatas;
    protected IRarityService rarityService;
    
    private float nextTimeRemain;
    private bool isRefreshing;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        dailyDatas = Properties.dailyLoginData.ToList();
        currentDayInWeek = GetCurrentDayInWeek(dailyDatas);
        var localTomorrowMidnight = DateTime.Now.AddDays(1).Date; // 00:00:00 of next day local
        // Seconds left until the next local midnight, so at 23:00 this gives 3600.
        nextTimeRemain = (float)(localTomorrowMidnight - DateTime.Now).TotalSeconds;
        UpdateItems(dailyDatas, currentDayInWeek);
    }

    private void Update()
    {
        // After firing, the countdown is set to -1 so it fires only once; the OnPropertiesSet call
        // inside RefreshView starts a new countdown to the following midnight.
        if (nextTimeRemain >= 0 && !isRefreshing)
        {
            // Clamping at 0 lets the exact equality test below catch the moment the countdown
            // ends.
            nextTimeRemain = Mathf.Max(nextTimeRemain - Time.deltaTime, 0);
            if (nextTimeRemain == 0)
            {
                nextTimeRemain = -1;
                AutoRefreshView();
            }
        }
    }

    private async void AutoRefreshView()
    {
        try
        {
            this.ShowApiLoadingScreen();
            await RefreshView();
            this.HideApiLoadingScreen();
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    /// <summary>
    /// Raises isRefreshing for the whole reload, replaces Properties with the server's beginner
    /// rewards and rebuilds the view. On failure it clears the flag and rethrows, so the caller
    /// hides its loading screen and shows the error.
    /// </summary>
    private async Task RefreshView()
    {
        try
        {
            isRefreshing = true;
            var results = await APIManager.Data.DailyRewardViewModel.GetDailyRewardData();
            Properties.dailyLoginData = GetDailyLoginData(results);
            dailyDatas = Properties.dailyLoginData.ToList();
            OnPropertiesSet();
            isRefreshing = false;
        }
        catch (Exception e)
        {
            isRefreshing = false;
            throw e;
        }
    }

    /// <summary>
    /// Slot i shows the i-th day after sorting, so dailyItems needs at least as many slots as there
    /// are days. currentDayInWeek is 1-based and indexes the sorted list, so days are expected to
    /// run 1, 2, 3 and so on. A current day of 0 indexes -1 and throws.
    /// </summary>
    private void UpdateItems(IEnumerable<DayRewardData> dailyItems, int currentDayInWeek)
    {
        rarityService ??= ServiceManager.Instance.GetService<IRarityService>();
        var dailyItemDatas = dailyItems.ToList();
        dailyItemDatas.Sort((a, b) => a.day - b.day);
        var currentDailyItem = GetDailyItemInfo(dailyItemDatas[currentDayInWeek - 1]);
        
        for (var i = 0; i < dailyItemDatas.Count; i++)
        {
            var item = GetDailyItemInfo(dailyItemDatas[i]);
            var iconPath = string.Empty;
            switch (item.itemType)
            {
                case DailyRewardItemInfo.ItemType.hero:
                    iconPath = ContentManager.Instance.GetCharacterData(ConvertToIntId(item.id)).IconPath;
                    break;
                case DailyRewardItemInfo.ItemType.equipment:
                    iconPath = ContentManager.Instance.GetEquipmentData(ConvertToIntId(item.id)).IconPath;
                    break;
                case DailyRewardItemInfo.ItemType.item:
                    iconPath = ContentManager.Instance.GetGameItem(ConvertToIntId(item.id)).IconPath;
                    break;
            }
            var rarityBg = string.Empty;
            // Heroes get no rarity background. For plain items, rarity keeps its default because
            // GetDailyItemInfo sets it only for equipment.
            if (item.itemType != DailyRewardItemInfo.ItemType.hero)
            {
                rarityBg = rarityService.GetRarityData(item.rarity)?.EquipIconPath;
            }

            // The clock goes on the day after the current one once the current day is claimed:
            // with day 3 current and claimed, day 4 shows it.
            var showNextClock = item.day == currentDayInWeek + 1 && currentDailyItem.claimed;
            this.dailyItems[i].SetData(item.day, currentDayInWeek, item.itemType, int.Parse(item.id), item.rarity, showNextClock, item.count, item.claimed);
            // item is declared inside the loop, so each slot's click handler captures its own day.
            this.dailyItems[i].onClick = () => OnDailyItemClicked(item.day);
        }
    }

    private int ConvertToIntId(string item)
    {
        return Convert.ToInt32(item);
    }
    
    /// <summary>
    /// Picks one reward per day in the order hero, then item, then equipment, and takes only the
    /// first entry of each list. A hero always counts as 1. If a day has none of the three, id,
    /// count and type keep their defaults.
    /// </summary>
    private DailyRewardItemInfo GetDailyItemInfo(DayRewardData data)
    {
        var itemInfo = new DailyRewardItemInfo();
        itemInfo.claimed = data.claimed;
        itemInfo.canClaim = data.can_claim;
        itemInfo.day = data.day;
        if (!string.IsNullOrEmpty(data.hero_id))
        {
            itemInfo.count = 1;
            itemInfo.id = data.hero_id;
            itemInfo.itemType = DailyRewardItemInfo.ItemType.hero;
        }
        else if (data.item_ids.Count > 0)
        {
            itemInfo.id = data.item_ids[0];
            itemInfo.count = data.item_values[0];
            itemInfo.itemType = DailyRewardItemInfo.ItemType.item;
        }
        else if (data.equipment_ids.Count > 0)
        {
            itemInfo.id = data.equipment_ids[0];
            itemInfo.count = data.equipment_values[0];
            itemInfo.rarity = data.equipment_rarities[0];
            itemInfo.itemType = DailyRewardItemInfo.ItemType.equipment;
        }
        
        return itemInfo;
    }

    private async void OnDailyItemClicked(int day)
    {
        var dayRewardData = GetDayRewardData(day);
        
        // Claimed or not-yet-claimable days send no request; a toast appears only for days after
        // the current one.
        if (dayRewardData.claimed || !dayRewardData.can_claim)
        {
            if (day > currentDayInWeek)
            {
                ToastNew.Show("Receive in next day", 1.5f);
            }
            return;
        }

        try
        {
            this.ShowApiLoadingScreen();
            var claimedData = await APIManager.Data.DailyRewardViewModel.ClaimDailyRewardData(day);
            // The view is reloaded before the loading screen is hidden, so the slots show the
            // claim before the reward popup opens.
            await RefreshView();
            this.HideApiLoadingScreen();
            
            var items = GetItemRewardFrom(claimedData.data.rewards)
                .Select(reward => new KeyValuePair<int, int>(Convert.ToInt32(reward.id), reward.amount));
            var equips = GetEquipmentRewardFrom(claimedData.data.rewards)
                .Select(reward => new KeyValuePair<int, int>(Convert.ToInt32(reward.id), reward.rarity ?? 1));;
            var heros = GetHeroRewardFrom(claimedData.data.rewards)
                .Select(reward => Convert.ToInt32(reward.id));
            var newProperties = new RewardCollectedPopupProperties(
                items,
                equips,
                heros
            );
            var eventData = new OpenWindowEventData(UINameType.RewardCollectedPopup, newProperties);
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, eventData);

            await APIManager.Data.VmMyInfo.FetchMyInfo();
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }

    }

    /// <summary>
    /// Returns the highest day whose flags differ, meaning either claimable and unclaimed, or
    /// claimed and no longer claimable. Days with both flags or neither are skipped. Example: days
    /// 1–2 claimed, day 3 claimable and days 4–7 with neither flag give 3. If no day matches, the
    /// result is 0.
    /// </summary>
    private int GetCurrentDayInWeek(IEnumerable<DayRewardData> dailyRewardData)
    {
        var currentDayInWeek = 0;
        foreach (var item in dailyRewardData)
        {
            if (currentDayInWeek <= item.day)
            {
                if ((!item.claimed && item.can_claim) || (item.claimed && !item.can_claim))
                {
                    currentDayInWeek = item.day;
                }
            }
        }

        return currentDayInWeek;
    }

    private IEnumerable<ClaimedDailyRewardData> GetItemRewardFrom(IEnumerable<ClaimedDailyRewardData> allReward)
    {
        return allReward.Where(reward => GameItemIDHelper.IsGameItemId(reward.id));
    }
    
    private IEnumerable<ClaimedDailyRewardData> GetEquipmentRewardFrom(IEnumerable<ClaimedDailyRewardData> allReward)
    {
        return allReward.Where(reward => GameItemIDHelper.IsEquipmentId(reward.id));
    }
    
    private IEnumerable<ClaimedDailyRewardData> GetHeroRewardFrom(IEnumerable<ClaimedDailyRewardData> allReward)
    {
        return allReward.Where(reward => GameItemIDHelper.IsCharacterId(reward.id));
    }
    
    /// <summary>
    /// Only the beginner reward track is read from the server response.
    /// </summary>
    private IEnumerable<DayRewardData> GetDailyLoginData(DailyRewardData dailyReward)
    {
        return dailyReward.beginner_rewards;
    }

    /// <summary>
    /// Linear search by day number that returns null when no entry has that day.
    /// </summary>
    private DayRewardData GetDayRewardData(int day)
    {
        foreach (var data in dailyDatas)
        {
            if (data.day == day)
            {
                return data;
            }
        }

        return null;
    }
}
