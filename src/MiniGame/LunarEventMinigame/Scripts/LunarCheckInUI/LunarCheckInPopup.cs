/*
 * Shows the holiday check-in popup for the first fetched event, with one ItemUICheckInLunar per
 * reward day and a countdown to the event end. The view-model binding refills the day cells
 * whenever the list changes. Each cell's OnCheckIn goes to ProcessCheckIn, which calls the
 * check-in API, refetches the event list and player info, then opens a reward popup with the day's
 * items and equipment. Closing unbinds and empties the list; when the countdown runs out, the list
 * is refetched and the window's GameObject is deactivated.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using deVoid.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LunarCheckInPopup : AWindowController
{
    [SerializeField] private TMP_Text txtTime;
    [SerializeField] private TMP_Text txtTitle;
    [SerializeField] private TMP_Text txtRemind;
    [SerializeField] private Image imgFrame;
    [SerializeField] private ScrollRect scrollContent;

    /// <summary>
    /// Seconds until the first event's DateTimeEnd, lowered once per real-time second.
    /// </summary>
    private float _currentTime;
    private IEnumerator _threadCountTime;
    private ViewModelFetch<List<LunarCheckInData>> VmLunarCheckIn => APIManager.Data.VmListLunarCheckIn;
    
    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        // Runs on each change of Value and refills all day cells from the first event only; a null
        // or empty list returns early and leaves the current cells as they are.
        VmLunarCheckIn.Bind(this, nameof(ViewModelFetch<List<LunarCheckInData>>.Value), () =>
        {
            if (VmLunarCheckIn.Value == null || VmLunarCheckIn.Value.Count <= 0)
            {
                return;
            }
            LunarCheckInData eventData = VmLunarCheckIn.Value[0];
            txtTitle.text = "HOLIDAY CHECK-IN";

            
            scrollContent.content.FillData<LunarCheckInRewardData, ItemUICheckInLunar>(eventData.Rewards, (dataItem, view, indexItem) =>
            {
                view.LoadData(VmLunarCheckIn.Value[0], dataItem, indexItem).Forget();
                // Reassigned on every fill, so each cell forwards its check-in to this popup.
                view.OnCheckIn = (dataBuy) =>
                {
                    ProcessCheckIn(dataBuy).Forget();
                };
            });
        });
        // The end countdown starts once, from the value present when properties are set, not on
        // later rebinds.
        if (VmLunarCheckIn.Value != null && VmLunarCheckIn.Value.Count > 0)
        {
            LoadTimeEnd(VmLunarCheckIn.Value[0].DateTimeEnd);
        }
    }

    public override void UI_Close()
    {
        VmLunarCheckIn.UnBind(this);
        ClearData();
        base.UI_Close();
    }

    /// <summary>
    /// Fills the content from an empty list with a do-nothing callback; used on close and after a
    /// successful check-in before the refetch.
    /// </summary>
    private void ClearData()
    {
        List<LunarCheckInRewardData> listItem = new List<LunarCheckInRewardData>();
        scrollContent.content.FillData<LunarCheckInRewardData, ItemUICheckInLunar>(listItem, (dataItem, view, indexItem) =>
        {
        });
    }

    private async void LoadTimeEnd(long timeEnd)
    {
        int timeCurrent = await APIGame.GetUtcTime();
        _currentTime = timeEnd - timeCurrent;
        _threadCountTime = CrCountDownTime();
        StartCoroutine(_threadCountTime);
    }

    /// <summary>
    /// Unscaled one-second waits keep counting while timeScale is zero. Example: 3 shows 3, 2, 1,
    /// then refetches and deactivates.
    /// </summary>
    private IEnumerator CrCountDownTime()
    {
        while (_currentTime > 0)
        {
            txtTime.text = _currentTime.CalculateRefreshTime();
            _currentTime--;
            yield return new WaitForSecondsRealtime(1);
        }
        // The refetch is not awaited before the GameObject is deactivated.
        APIManager.Data.VmListLunarCheckIn.Fetch().Forget();
        gameObject.SetActive(false);
    }

    private async UniTask ProcessCheckIn(LunarCheckInRewardData data)
    {
        try
        {
            this.ShowApiLoadingScreen();
            // Sends the first event's id with the tapped day's number; the loader is hidden before
            // the result is checked.
            bool isSuccess = await APIGame.CheckInLunarEvent(VmLunarCheckIn.Value[0].EventId, data.Day);
            this.HideApiLoadingScreen();
            if (isSuccess)
            {
                List<KeyValuePair<int, int>> items = new List<KeyValuePair<int, int>>();
                // Cells are emptied before the refetch so the binding refills them with the fresh
                // claim state.
                ClearData();
                await APIManager.Data.VmListLunarCheckIn.Fetch();
                await APIManager.Data.VmMyInfo.FetchMyInfo();
                for (int i = 0; i < data.ItemRewards.Count; i++)
                {
                    ItemRewardData itemRewardData = data.ItemRewards[i];
                    items.Add(new KeyValuePair<int, int>(itemRewardData.ItemID, itemRewardData.ItemValue));
                }
                List<KeyValuePair<int, int>> equipments = new List<KeyValuePair<int, int>>();
                for (int i = 0; i < data.EquipmentRewards.Count; i++)
                {
                    SpeicalShopEquipmentRewardData itemRewardData = data.EquipmentRewards[i];
                    // Equipment pairs carry rarity as their second value, while item pairs carry
                    // the amount; the hero list stays empty, so a special-day hero is not shown in
                    // the reward popup.
                    equipments.Add(new KeyValuePair<int, int>(itemRewardData.EquipmentID, itemRewardData.EquipmentRarity));
                }
                List<int> listRarityHero = new List<int>();
                RewardCollectedPopupProperties rewardCollectedPopupProperties = new RewardCollectedPopupProperties(items, equipments, listRarityHero);
                APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.RewardCollectedPopup, rewardCollectedPopupProperties, false, false));
            }
        }
        catch (Exception ex)
        {
            // A failing API call or fetch lands here; the loader is hidden, the exception message
            // is shown as a toast and the exception is logged.
            this.HideApiLoadingScreen();
            ToastNew.Show(ex.GetMessageException());
            Logger.LogException(ex);
        }
    }
}
