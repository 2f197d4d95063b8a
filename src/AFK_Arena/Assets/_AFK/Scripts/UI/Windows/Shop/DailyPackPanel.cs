/*
 * Manages a fixed set of daily pack slots, pairing each configured key with the item at the same
 * index. Init refreshes every slot, waits until all of them report complete, then starts a looping
 * shine across the buyable ones. A slot click is routed by payment type to PurchaseHandle's ad,
 * non-IAP or IAP flow. Each successful purchase ends in CompleteBuy, which reloads the shop list,
 * shows the reward popup and runs Init again, so sold-out states appear.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Doozy.Engine.UI;
using UnityEngine;
public class DailyPackPanel : MonoBehaviour
{
    [SerializeField]
    private string[] dailyPackKey;
    [SerializeField]
    private DailyPackItem[] dailyPackItems;
    private Dictionary<string, DailyPackItem> dicDailypackItem = new();
    private PurchaseHandle purchaseHandle = new PurchaseHandle();

    /// <summary>
    /// Returns true as soon as any configured key exists in the shop's item dictionary.
    /// </summary>
    public bool IsHaveBundle()
    {
        var isHaveBundle = false;
        var shopvieModel = APIManager.Data.ShopViewModel;
        foreach (var key in dicDailypackItem)
        {
            if (shopvieModel.DicShopItemById.ContainsKey(key.Key))
            {
                return true;
            }
        }
        return isHaveBundle ;
    }
    private void Awake()
    {
        // If the lengths differ, the dictionary stays empty, so Init, the shine and clicks all do
        // nothing.
        if (dailyPackKey.Length != dailyPackItems.Length)
        {
            Debug.LogError("Reference invalid");
            return;
        }
        dicDailypackItem.Clear();
        for (int i = 0; i < dailyPackItems.Length; i++)
        {
            var key = dailyPackKey[i];
            var item = dailyPackItems[i];
            // For a duplicated key, only the first item is kept; later items with that key are
            // never initialized or wired.
            if(!dicDailypackItem.ContainsKey(key))
            {
                dicDailypackItem.Add(key, item);
            }
        }
        foreach (var item in dicDailypackItem)
        {
            item.Value.OnClick.AddListener(this.BuyClick);
        }
    }
    private void OnDestroy()
    {
        foreach (var item in dicDailypackItem)
        {
            item.Value.OnClick.RemoveAllListeners();
        }
    }
    public async void Init()
    {
        // Kills the previous looping shine sequence, which was created with this component as its
        // target.
        DOTween.Kill(this);
        foreach (var item in dicDailypackItem)
        {
            item.Value.Init(item.Key);
        }

        // The shine reads each item's CanBuy, so it must wait until every item has finished its
        // lookup.
        await UniTask.WaitUntil(() => IsCompleteLayout());

        this.StartShiny(1);
    }
    private bool IsCompleteLayout()
    {
        foreach (var item in dicDailypackItem.Values)
        {
            if (!item.IsComplete)
            {
                return false;
            }
        }
        return true;
    }
    private void OnDisable()
    {
        DOTween.Kill(this);
    }
    private void BuyClick(IShopItemData itemData)
    {
        if (itemData != null)
        {
            if (itemData.UseAd)
            {
                // Each callback ignores its argument and completes with the captured item.
                purchaseHandle.WatchAd(itemData, (IShopItemData data) =>
                {
                    CompleteBuy(itemData);
                });
            }
            else if (itemData.UseGameItem)
            {
                purchaseHandle.PurchaseNonIap(itemData, (IShopItemData data) =>
                {
                    CompleteBuy(itemData);
                });
            }
            else
            {
                this.purchaseHandle.PurchaseIap(itemData, () =>
                {
                    CompleteBuy(itemData);
                });
            }
        }
    }

    /// <summary>
    /// Chains one delayed reveal per buyable item, followed by a pause of half the interval, and
    /// loops this forever. For example, with a time of 1 and three buyable items, the effects
    /// switch on at 1, 2 and 3 seconds, then 0.5 seconds pass before the sequence repeats. With no
    /// buyable items, only the pause loops.
    /// </summary>
    public void StartShiny(float time)
    {
        var sequence = DOTween.Sequence();
        foreach (var item in dicDailypackItem.Values)
        {
            if (item.CanBuy)
            {
                sequence.Append(item.StartShine(time));
            }
        }
        sequence.Append(DOVirtual.DelayedCall(time * 0.5f, ()=>
        {
           
        }));
        // Targeting this component lets DOTween.Kill(this) in Init and OnDisable stop the loop.
        sequence.SetLoops(-1).SetTarget(this);
    }
    public async void CompleteBuy(IShopItemData data)
    {
        try
        {
            // The tracking event is posted before the shop refresh, so it is sent even if the
            // refresh then fails.
            APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData(AirBridgeInstance.GetInAppPurchaseEventId(data.GetStoreIapProduct()), data.Price));
            this.ShowApiLoadingScreen();
            await APIManager.Data.ShopViewModel.FetchShopList();
            this.HideApiLoadingScreen();
            RewardCollectedPopup.SetRewardPopup(data);
            // Re-running Init redraws every slot from the refreshed list; on failure, the popup
            // and redraw are skipped.
            this.Init();
        }
        catch (System.Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }
}
