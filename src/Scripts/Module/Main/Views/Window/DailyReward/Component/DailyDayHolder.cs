/*
 * Fills the daily login reward display in one of two layouts: the beginner layout drives a fixed
 * array of DailyItem views directly, and the other layout hands the data to a DailyRewardPanel.
 * For the beginner layout each day's data is sorted by day and reduced to a single reward, which
 * is a hero, the first item or the first equipment. That reward is passed to the DailyItem at the
 * same position, whose click raises onItemSelected with its day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SocketApi.Shared;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using CombatSystem.Content;
using CombatSystem.Core;
using Newtonsoft.Json;

public class DailyDayHolder : MonoBehaviour
{
    [SerializeField]
    private DailyItem[] dailyItems;

    [SerializeField]
    private GameObject beginnerLayout;

    [SerializeField]
    private DailyRewardPanel dailyRewardPanel;

    private List<DayRewardData> dailyDatas;
    /// <summary>
    /// Fetched from ServiceManager on first use in UpdateItems.
    /// </summary>
    protected IRarityService rarityService;
    private int activeDay;

    public UnityEvent<int> onItemSelected = new UnityEvent<int>();

    /// <summary>
    /// Afterwards exactly one of the two layouts is active; with the beginner layout the panel is
    /// not initialised, and otherwise the items keep whatever they showed before.
    /// </summary>
    public void SetData(List<DayRewardData> dailyLoginDatas, int currentDayInWeek, bool useBeginnerLayout)
    {
        dailyDatas = dailyLoginDatas;
        activeDay = currentDayInWeek;
        if (useBeginnerLayout)
        {
            UpdateItems(dailyDatas, activeDay);
        }
        else
        {
            dailyRewardPanel.Init(dailyLoginDatas);
        }

        beginnerLayout.gameObject.SetActive(useBeginnerLayout);
        dailyRewardPanel.gameObject.SetActive(!useBeginnerLayout);
    }

    /// <summary>
    /// Stores the list and updates the panel's notification state; a null list is stored but not
    /// passed to the panel.
    /// </summary>
    public void Init(List<DayRewardData> dailyLoginDatas)
    {
        dailyDatas = dailyLoginDatas;
        if (dailyLoginDatas is not null)
        {
            dailyRewardPanel.SetNotify(dailyLoginDatas);
        }
    }

    private void UpdateItems(IEnumerable<DayRewardData> dailyItems, int currentDayInWeek)
    {
        if (rarityService == null)
        {
            rarityService = ServiceManager.Instance.GetService<IRarityService>();
        }

        var dayRewardList = dailyItems.ToList();
        // Sorts a copy by ascending day, so the i-th smallest day fills dailyItems[i]; the array
        // needs at least as many slots as there are days.
        dayRewardList.Sort((a, b) => a.day - b.day);
        for (int i = 0; i < dayRewardList.Count; i++)
        {
            var item = GetDailyItemInfo(dayRewardList[i]);
            var rewardName = string.Empty;
            switch (item.itemType)
            {
                case DailyRewardItemInfo.ItemType.hero:
                    rewardName = ContentManager.Instance.GetCharacterData(ConvertToIntId(item.id)).IconPath;
                    break;
                case DailyRewardItemInfo.ItemType.equipment:
                    rewardName = ContentManager.Instance.GetEquipmentData(ConvertToIntId(item.id)).IconPath;
                    break;
                case DailyRewardItemInfo.ItemType.item:
                    rewardName = ContentManager.Instance.GetGameItem(ConvertToIntId(item.id)).IconPath;
                    break;
            }

            var equipmentRarityPath = string.Empty;
            if (item.itemType != DailyRewardItemInfo.ItemType.hero)
            {
                var equipmentRarityData = rarityService.GetRarityData(item.rarity);
                if (equipmentRarityData == null)
                {
                    equipmentRarityPath = string.Empty;
                }
                else
                {
                    equipmentRarityPath = equipmentRarityData.EquipIconPath;
                }
            }

            // The ID string must be a valid integer here, because int.Parse throws otherwise.
            this.dailyItems[i].SetData(item.day, 
                currentDayInWeek,
                item.itemType,
                int.Parse(item.id),
                item.rarity,
                false,
                item.count,
                item.claimed);
            // item is declared inside the loop body, so each handler captures its own day;
            // assigning replaces any earlier handler instead of adding one.
            this.dailyItems[i].onClick = () =>
            {
                this.OnDailyItemClicked(item.day);
            };
        }
    }

    /// <summary>
    /// Picks one reward per day in priority order: a hero with its count fixed at 1, else the first
    /// item entry, else the first equipment entry with its rarity; later list entries are ignored.
    /// The item branch leaves itemType at its default value. A day with none of these returns an
    /// info with only claimed, canClaim and day set.
    /// </summary>
    private DailyRewardItemInfo GetDailyItemInfo(DayRewardData data)
    {
        DailyRewardItemInfo info = default;

        info.claimed = data.claimed;
        info.canClaim = data.can_claim;
        info.day = data.day;

        if (string.IsNullOrEmpty(data.hero_id) == false)
        {
            info.count = 1;
            info.id = data.hero_id;
            info.itemType = DailyRewardItemInfo.ItemType.hero;
        }
        else if (data.item_ids.Count > 0)
        {
            info.id = data.item_ids[0];
            info.count = data.item_values[0];
        }
        else if (data.equipment_ids.Count > 0)
        {
            info.id = data.equipment_ids[0];
            info.count = data.equipment_values[0];
            info.rarity = data.equipment_rarities[0];
            info.itemType = DailyRewardItemInfo.ItemType.equipment;
        }

        return info;
    }

    private int ConvertToIntId(string item)
    {
        return Convert.ToInt32(item);
    }

    private void OnDailyItemClicked(int day)
    {
        onItemSelected?.Invoke(day);
    }
}
