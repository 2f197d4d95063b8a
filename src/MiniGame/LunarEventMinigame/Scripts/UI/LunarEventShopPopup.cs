/*
 * Runs the shop for the first lunar event in the fetched list. On open it sorts that event's items
 * by price, moves sold-out items (BuyCount >= Limit) last, writes that order back into the event
 * data and sets up paging in groups of ten. The page component calls ProcessChangePage with a
 * zero-based index; that method slices the sorted list and fills the item views, and each view's
 * buy callback checks the envelope balance before ProcessBuy calls the server. If less than a day
 * remains, a countdown runs, and at zero it refetches the event list and hides the window.
 */
using System.Collections.Generic;
using UnityEngine;
using deVoid.UIFramework;
using deVoid.Utils;
using TMPro;
using Cysharp.Threading.Tasks;
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;

public class LunarEventShopPopup : AWindowController
{
    [SerializeField] private TMP_Text txtToken;
    [SerializeField] private TMP_Text txtEventName;
    [SerializeField] private TMP_Text txtTime;
    [SerializeField] private Transform posContainItem;
    [SerializeField] private PageUIComponent pageComponent;

    private float _currentTime;
    private int _maxPage;
    private int _modElement;
    private string _eventID;
    private List<LunarEventItemData> _listItem = new List<LunarEventItemData>();
    private IEnumerator _threadCountTime;

    private ViewModelFetch<List<LunarEventData>> VmListLunarEvent => APIManager.Data.VmListLunarEvent;
    private MyInfoViewModel VmMyInfo => APIManager.Data.VmMyInfo;

    protected override void AddListeners()
    {
        base.AddListeners();
        VmMyInfo.PropertyChanged += OnMyInfoPropertyChanged;
        pageComponent.OnChangePage += ProcessChangePage;
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        VmMyInfo.PropertyChanged -= OnMyInfoPropertyChanged;
        pageComponent.OnChangePage -= ProcessChangePage;
    }

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        LoadToken();
        VmListLunarEvent.Bind(this, nameof(ViewModelFetch<List<LunarEventData>>.Value), () =>
        {
            // Only the first event is read, so the list must hold at least one entry.
            LunarEventData eventData = VmListLunarEvent.Value[0];
            _listItem = eventData.Data.OrderBy(p => p.ItemPriceValue).ToList();
            // OrderBy is a stable sort, so price order is kept inside each group; false sorts
            // before true, which puts sold-out items last.
            _listItem = _listItem.OrderBy(p => p.BuyCount >= p.Limit).ToList();
            // The write-back makes the cached event data and _listItem share the same sorted list.
            eventData.Data = _listItem;
            _eventID = eventData.EventID;
            int totalItem = eventData.Data.Count;
            // Example: 25 items gives _maxPage 3 and _modElement 5, so the last page index, 2,
            // loads items 20 to 24.
            _maxPage = totalItem / 10 + 1;
            _modElement = totalItem % 10;
            // Paging appears only for more than ten items, and the component receives the total
            // item count.
            if (totalItem > 10)
            {
                pageComponent.OpenWithParam(totalItem);
            }
            else
            {
                pageComponent.Close();   
            }
        });
        LoadTimeEnd(VmListLunarEvent.Value[0].DateTimeEnd);
    }

    public override void UI_Close()
    {
        VmListLunarEvent.UnBind(this);
        // The page component is refreshed on close.
        pageComponent.RefreshData();
        // The countdown coroutine is stopped here so it cannot keep decrementing or hide the
        // window after close.
        _currentTime = 0;
        if (_threadCountTime != null)
        {
            StopCoroutine(_threadCountTime);
            _threadCountTime = null;
        }
        base.UI_Close();
    }

    private void ProcessChangePage(int pageIndex)
    {
        int currentpage = pageIndex + 1;
        LunarEventData eventData = VmListLunarEvent.Value[0];
        // With pageIndex zero-based, page 1 starts at item 10; only the last page uses the
        // remainder instead of a full ten.
        int posLoadList = pageIndex * 10;
        int totalItemLoadList = 0;
        if (currentpage >= _maxPage)
        {
            totalItemLoadList = posLoadList + _modElement;
        }
        else
        {
            totalItemLoadList = posLoadList + 10;
        }

        List<LunarEventItemData> listItem = new List<LunarEventItemData>();
        for (int i = posLoadList; i < totalItemLoadList; i++)
        {
            listItem.Add(_listItem[i]);
        }
        posContainItem.FillData<LunarEventItemData, ItemUISpecialShopEvent>(listItem, (dataItem, view, indexItem) =>
        {
            view.LoadData(false, dataItem, indexItem);
            view.OnBuyItem = (itemBuyData, itemBuyId) =>
            {
                // The balance is checked locally first; if it is too low, a toast is shown and no
                // request is sent.
                if (VmMyInfo.MyInfo.extra_data.envelope < itemBuyData.ItemPriceValue)
                {
                    ToastNew.Show("Not enough Envelope to buy this item");
                    return;
                }
                ProcessBuy(itemBuyData, itemBuyId).Forget();
            };
        });
    }

    private void OnMyInfoPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        // Guards against player info that has not been fetched yet.
        if (VmMyInfo?.MyInfo == null)
            return;
        LoadToken();
    }

    private void LoadToken()
    {
        txtToken.text = VmMyInfo.MyInfo.extra_data.envelope.FormatTokenSemicolon();
    }

    /// <summary>
    /// Remaining seconds are the end time minus the server UTC time. Example: 90000 seconds gives
    /// Days 1, so a static "1d 1h" shows in white instead of the countdown.
    /// </summary>
    private async void LoadTimeEnd(long timeEnd)
    {
        int timeCurrent = await APIGame.GetUtcTime();
        _currentTime = timeEnd - timeCurrent;
        // Days is below 1 for anything under 86400 seconds, including zero or negative values; for
        // those the coroutine refetches and hides at once.
        if (TimeSpan.FromSeconds(_currentTime).Days < 1)
        {
            _threadCountTime = CrCountDownTime();
            StartCoroutine(_threadCountTime);

            txtTime.color = Color.green;   
        }
        else
        {
            TimeSpan span = await timeEnd.CalculateTimeEndWithUtcNow();
            txtTime.text = $"{span.Days}d {span.Hours}h";
        
            txtTime.color = Color.white;   
        }
    }

    private IEnumerator CrCountDownTime()
    {
        // WaitForSecondsRealtime ignores Time.timeScale, so the count drops one per real second.
        while (_currentTime > 0)
        {
            txtTime.text = _currentTime.CalculateRefreshTime();
            _currentTime--;
            yield return new WaitForSecondsRealtime(1);
        }
        APIManager.Data.VmListLunarEvent.Fetch().Forget();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The loading screen is hidden on every path: success, refusal and exception. Rewards are
    /// turned into (ItemID, ItemValue) and (EquipmentID, EquipmentRarity) pairs, with an empty hero
    /// list.
    /// </summary>
    private async UniTask ProcessBuy(BaseItemSpecialShopData data, string itemID)
    {
        try
        {
            this.ShowApiLoadingScreen();
            bool isSuccess = await APIGame.BuyLunarEventItem(_eventID, itemID);
            if (isSuccess)
            {
                List<KeyValuePair<int, int>> items = new List<KeyValuePair<int, int>>();
                for (int i = 0; i < data.ItemRewards.Count; i++)
                {
                    ItemRewardData itemRewardData = data.ItemRewards[i];
                    items.Add(new KeyValuePair<int, int>(itemRewardData.ItemID, itemRewardData.ItemValue));
                }
                List<KeyValuePair<int, int>> equipments = new List<KeyValuePair<int, int>>();
                for (int i = 0; i < data.EquipmentRewards.Count; i++)
                {
                    SpeicalShopEquipmentRewardData itemRewardData = data.EquipmentRewards[i];
                    equipments.Add(new KeyValuePair<int, int>(itemRewardData.EquipmentID, itemRewardData.EquipmentRarity));
                }
                List<int> listRarityHero = new List<int>();
                RewardCollectedPopupProperties rewardCollectedPopupProperties = new RewardCollectedPopupProperties(items, equipments, listRarityHero);
                // Closing the reward popup refetches the event and player data; this re-sorts the
                // shop through the binding and updates the token text through PropertyChanged.
                rewardCollectedPopupProperties.OnClose = () =>
                {
                    pageComponent.RefreshData();
                    APIManager.Data.VmListLunarEvent.Fetch().Forget();
                    APIManager.Data.VmMyInfo.FetchMyInfo().Forget();
                };
                this.HideApiLoadingScreen();
                APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.RewardCollectedPopup, rewardCollectedPopupProperties, false, false));
            }
            else
            {
                this.HideApiLoadingScreen();
            }
        }
        catch (Exception ex)
        {
            this.HideApiLoadingScreen();
            Logger.LogException(ex);
        }
    }

    public void OnClickGuide()
    {
        // Closing first stops the countdown; the guide popup reopens the shop when it is closed.
        UI_Close();
        this.ShowPopup(UINameType.LunarEventTriggerPopup);
    }
}
