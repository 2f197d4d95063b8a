/*
 * Entry point to the lunar event shop with a remaining-time label. Open hides the panel, fetches
 * the event list and binds to it. When the list has data the panel appears, the stored event
 * record is reset if the event ID is new, and the end time drives the label. With under a day
 * left, a per-second coroutine counts down and hides the panel at zero; otherwise a static
 * days-and-hours text is shown. Close unbinds and stops the countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PanelLunarEventShop : APanel
{
    [SerializeField] private TMP_Text txtTime;

    private IEnumerator _threadCountTime;
    private float _currentTime;
    
    private ViewModelFetch<List<LunarEventData>> VmLunarEventShop =>
        APIManager.Data.VmListLunarEvent;
    
    public override void Open()
    {
        base.Open();
        gameObject.SetActive(false);
        ReLoadData();
    }

    private async void ReLoadData()
    {
        await VmLunarEventShop.Fetch();
        VmLunarEventShop.Bind(this, nameof(VmLunarEventShop.Value), () =>
        {
            if (VmLunarEventShop.Value == null || VmLunarEventShop.Value.Count <= 0) return;
            
            gameObject.SetActive(true);

            var data = VmLunarEventShop.Value[0];

            var lunarEventId = data.EventID;

            var savedData = LunarEventSaveDataHelper.GetSavedData();
            // A different event ID means a new event, so isAlreadyShow is cleared and the trigger
            // popup shows again before the shop.
            if (!savedData.lunarEventId.Equals(lunarEventId))
            {
                savedData.isAlreadyShow = false;
                savedData.lunarEventId = lunarEventId;
                LunarEventSaveDataHelper.SavedData(savedData);
            }
            
            LoadTimeEnd(data.DateTimeEnd);
        });
    }

    public override void Close()
    {
        VmLunarEventShop.UnBind(this);
        StopAllCoroutines();
        base.Close();
    }

    public void OnClickShop()
    {
        var savedData = LunarEventSaveDataHelper.GetSavedData();
        // Until isAlreadyShow is set, clicks open the trigger popup instead of the shop popup.
        if (!savedData.isAlreadyShow)
        {
            this.ShowPopup(UINameType.LunarEventTriggerPopup);
            return;
        }

        this.ShowPopup(UINameType.LunarEventShopPopup);
    }
    
      async void LoadTimeEnd(long timeEnd)
    {
        var utcTime = await APIGame.GetUtcTime();

        // Seconds remaining. With an end of 100000 and a server time of 90000 this gives 10000 s,
        // about 2 h 46 m, so Days is 0 and the green countdown runs. 200000 s gives Days 2 and the
        // white days-and-hours text instead.
        _currentTime = timeEnd - utcTime;

        var ts = TimeSpan.FromSeconds(_currentTime);

        if (ts.Days < 1)
        {
            // Stopping first keeps a single countdown when the bound callback fires again. An end
            // time already passed gives zero or negative seconds, so the coroutine hides the panel
            // at once.
            StopAllCoroutines();
            StartCoroutine(CrCountDownTime());
            txtTime.color = Color.green;
        }
        else
        {
            // show dd:hh
            var formatTime = await PetopiaExtentions.CalculateTimeEndWithUtcNow(timeEnd);
            txtTime.text = $"{formatTime.Days}d {formatTime.Hours}h";
            txtTime.color = Color.white;
        }
    }

    private IEnumerator CrCountDownTime()
    {
        while (_currentTime > 0)
        {
            txtTime.text = PetopiaExtentions.CalculateRefreshTime(_currentTime);
            // Drops by one per WaitForSeconds(1), which follows scaled game time.
            _currentTime--;
            yield return new WaitForSeconds(1);
        }

        gameObject.SetActive(false);  
    }
}
