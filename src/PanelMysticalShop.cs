/*
 * Entry point to the mystical shop with a remaining-time label. Open fetches the shop list and
 * binds to it. With data, the panel is shown and the first entry's end time drives the label: a
 * per-second countdown with under one day left, or a static "Time Remain" days-and-hours text
 * otherwise. Clicking opens the shop popup; Close unbinds and stops the countdown.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PanelMysticalShop : APanel
{
  [SerializeField] private TMP_Text txtTime;
    
    private IEnumerator _threadCountTime;
    private float _currentTime;
    
    private ViewModelFetch<List<MysticalShopData>> VmListMysticalShop =>
        APIManager.Data.VmListMysticalShop;

    public override void Open()
    {
        base.Open();
        ReLoadData();
    }

    private async void ReLoadData()
    {
        await VmListMysticalShop.Fetch();
        VmListMysticalShop.Bind(this, nameof(VmListMysticalShop.Value), () =>
        {
            // A null or empty list changes nothing, so the panel keeps its current visibility.
            if (VmListMysticalShop.Value == null || VmListMysticalShop.Value.Count <= 0) return;
            
            gameObject.SetActive(true);

            var data = VmListMysticalShop.Value[0];
            LoadTimeEnd(data.DateTimeEnd);
        });
    }

    public override void Close()
    {
        VmListMysticalShop.UnBind(this);
        StopAllCoroutines();
        base.Close();
    }

    public void OnClickMystical()
    {
        this.ShowPopup(UINameType.MysticalShopPopup);
    }
    
    async void LoadTimeEnd(long timeEnd)
    {
        var utcTime = await APIGame.GetUtcTime();

        // Remaining seconds pick the mode. Under 86400 s (Days 0) the green countdown runs;
        // anything longer shows white text.
        _currentTime = timeEnd - utcTime;

        var ts = System.TimeSpan.FromSeconds(_currentTime);

        if (ts.Days < 1)
        {
            // Prevents a second countdown when the bound value changes again. An end time already
            // passed makes the coroutine hide the panel at once.
            StopAllCoroutines();
            StartCoroutine(CrCountDownTime());
            txtTime.color = Color.green;
        }
        else
        {
            // show dd:hh
            var formatTime = await PetopiaExtentions.CalculateTimeEndWithUtcNow(timeEnd);
            txtTime.text = $"Time Remain\n{formatTime.Days}d {formatTime.Hours}h";
            txtTime.color = Color.white;
        }
    }

    private IEnumerator CrCountDownTime()
    {
        while (_currentTime > 0)
        {
            txtTime.text = PetopiaExtentions.CalculateRefreshTime(_currentTime);
            _currentTime--;
            yield return new WaitForSeconds(1);
        }

        // The countdown ending hides the whole panel, not just the label.
        gameObject.SetActive(false);  
    }
}
