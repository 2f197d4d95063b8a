/*
 * Lists energy shop items and carries out the purchase the player picks. ApplyItemData fills a
 * reusable pool of item views, and each view reports a selection to OnShopItemSelect. That method
 * routes the item to one of three flows: a rewarded ad, a server-side purchase paid with a game
 * item, or a store IAP. The ad flow ends in the same server purchase once the reward is earned.
 * The purchase flows show the API loading screen and hide it again on every outcome handled here,
 * report failures in dialogs, and refresh the player's info after a purchase succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.UI;

public class EnergyPurchaseWindow : AWindowController<EnergyPurchaseWindowProperties>
{
    [SerializeField] private Button buttonClose;
    [SerializeField] private EnergyPurchaseItem itemPrefab;
    [SerializeField] private Transform holder;

    /// <summary>
    /// A pool of item views that grows as needed and never shrinks; surplus views are hidden rather
    /// than destroyed.
    /// </summary>
    private List<EnergyPurchaseItem> items = new();

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        ApplyItemData(Properties.shopItems);
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        buttonClose.onClick.AddListener(OnCloseClicked);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        buttonClose.onClick.RemoveListener(OnCloseClicked);
    }

    private void OnCloseClicked()
    {
        UI_Close();
    }

    private void ApplyItemData(IEnumerable<IShopItemData> data)
    {
        // The input is copied to a list once, so the sequence is read only a single time and can
        // be indexed.
        var itemDataList = data.ToList();

        for (var i = 0; i < itemDataList.Count; i++)
        {
            EnergyPurchaseItem purchaseItem;

            // Existing views are reused before new ones are created. For example, with 5 pooled
            // views and 3 items, views 0–2 are refilled and views 3–4 are hidden by the second
            // loop.
            if (i < items.Count)
            {
                purchaseItem = items[i];
                purchaseItem.gameObject.SetActive(true);
            }
            else
            {
                purchaseItem = Instantiate(itemPrefab, holder);
                items.Add(purchaseItem);
            }

            purchaseItem.SetData(itemDataList[i], null, null);
            // The handler is reassigned on every refresh because hidden views have it cleared
            // below.
            purchaseItem.onSelect = OnShopItemSelect;
        }

        for (var i = itemDataList.Count; i < items.Count; i++)
        {
            // The handler is cleared so that a hidden view cannot trigger a purchase for stale
            // data.
            items[i].onSelect = null;
            items[i].gameObject.SetActive(false);
        }
    }

    private void OnShopItemSelect(AShopItem shopItem, IShopItemData itemData)
    {
        if (itemData == null) return;

        // An item is treated as ad-funded only when it is both free and flagged for ads; a free
        // item without the flag falls through to the normal purchase paths.
        if (itemData.Price == 0 && itemData.UseAd)
        {
            WatchAd(itemData);
            TriggerButtonWatchAd();
            return;
        }
        // The buy click is tracked before the purchase starts, so it is recorded whether or not
        // the purchase succeeds.
        TriggerPurchaseEnergy();
        
        if (itemData.UseGameItem)
        {
            PurchaseNonIap(itemData);
        }
        else
        {
            PurchaseIap(itemData);
        }
    }
    
    private void TriggerButtonWatchAd()
    {
        var clickUIId = "[Energy Popup]Ads";
        var track = new ButtonClickTrackingData(
            UINameType.Undefined.ToString(),
            "event-id",
            "v2mobile_buttonClickEvent",
            clickUIId,
            DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
    
        APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.ButtonClick, track);
    }
    
    private void TriggerPurchaseEnergy()
    {
        var clickUIId = "[Energy Popup]Buy";
        var track = new ButtonClickTrackingData(
            UINameType.Undefined.ToString(),
            "event-id",
            "v2mobile_buttonClickEvent",
            clickUIId,
            DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
    
        APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.ButtonClick, track);
    }

    private void WatchAd(IShopItemData item)
    {
        // The availability check runs before the ad request is posted, so the player gets an
        // explanation instead of no response.
        if (!GoogleAdService.Instance.CanShowAd(AdType.Rewarded, item.AdItemName))
        {
            this.ShowConfirm("Cannot watch ads for now!\nPlease try again later", textConfirm: "Ok");
            return;
        }
        
        var showAd = new ShowAdEventData(
            AdType.Rewarded,
            customData: item.AdItemName,
            reward: reward => OnAdClosed(reward, item),
            error: error =>
            {
                Debug.LogError(error);
            });

        APIEventManager.Dispatcher.PostEvent(EventID.ShowAds, showAd);
    }

    /// <summary>
    /// The reward is granted through the same server purchase as a game-item purchase, and only
    /// when the ad reports that it was fully watched.
    /// </summary>
    private void OnAdClosed(ShowAdEventData reward, IShopItemData item)
    {
        if (!reward.isRewarded)
        {
            this.ShowConfirm("You didn't finish the reward ads", title: "Notice", textConfirm: "Ok");
            return;
        }

        PurchaseNonIap(item);
    }

    public async void ApplyItemBenefits(IShopItemData item)
    {
        // The item is not used here; this only re-fetches the player's info so that the balances
        // shown reflect the purchase.
        await APIManager.Data.VmMyInfo.FetchMyInfo();
    }

    private async void PurchaseNonIap(IShopItemData item)
    {
        try
        {            
            this.ShowApiLoadingScreen();
            // The loading screen is hidden on both the success path and the catch path, so a
            // failed request does not leave it on screen.
            var purchaseResponse = await APIManager.Data.ShopViewModel.PurchaseNonIAp(item.Id);

            PostPurchaseNonIAPTrackEvent(item);
            this.HideApiLoadingScreen();

            // This is not awaited, so the info refresh runs alongside the reward popup.
            ApplyItemBenefits(item);

            var receiveItem = new List<KeyValuePair<int, int>>();
            foreach (var purchasedItem in purchaseResponse.items)
            {
                // Entries whose item_id is not an integer are dropped silently; the popup only
                // receives numeric id and amount pairs.
                if (int.TryParse(purchasedItem.item_id, out var id))
                {
                    receiveItem.Add(new KeyValuePair<int, int>(id, purchasedItem.amount));
                }
            }
            
            var data = new RewardCollectedPopupProperties(receiveItem : receiveItem);
            var openWindowEventData = new OpenWindowEventData(UINameType.RewardCollectedPopup, data, false, false);
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, openWindowEventData);
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    private void PurchaseIap(IShopItemData item)
    {
        Debug.Log($"Purchase item by using IAP store {item.Id}");
        this.ShowApiLoadingScreen();

        // Each of the four callbacks hides the loading screen that was shown above, whichever way
        // the store purchase ends.
        Action<PurchaseEventArgs> success = args => OnPurchaseIAPSuccess(item, args);
        Action<Product, PurchaseFailureDescription> failureDescription = (product, description) => OnPurchaseIAPFailureDescription(product, description);
        Action<Product, PurchaseFailureReason> failureReason = (product, reason) => OnPurchaseIAPFailureReason(product, reason);
        Action<Product, Exception> fail = (product, exception) => OnPurchaseFailWithException(product, exception);
        var productData = new PurchaseProductEventData(item.GetStoreIapProduct(), success, 
            failureDescription, failureReason, fail);
        productData.price = item.Price;
        APIEventManager.Dispatcher.PostEvent(EventID.PurchaseIapProduct, productData);
    }

    private async void OnPurchaseFailWithException(Product product, Exception exception)
    {
        this.HideApiLoadingScreen();
        // There is a short wait after hiding the loading screen before the dialog is opened.
        await UniTask.Delay(150);

        // A purchase that took too long gets a plain notice instead of the error dialog and
        // feedback offer.
        if (exception is ProcessingIAPTooLong)
        {
            this.ShowConfirm(exception.Message, title: "Notice", textConfirm: "Ok");
            return;
        }

        // The feedback form opens only from the error dialog's cancel callback. Submitting it
        // sends the receipt, the error message and the user's details to Sentry; declining only
        // logs the receipt and message.
        System.Action userFeedBack = () =>
        {
            Action<string, string, string> sendFeedBack = (email, name, comment) =>
            {
                ToastNew.Show("Thank you for report a problem");

                SentryInstance.UserFeedBack($"UserFeedback IAP Failed: {product.receipt} | {exception.Message}",
                    email, name, comment);
            };

            Action notSendFeedBack = () =>
            {
                Logger.SentryDebugLog($"Validate Failed: {product.receipt} | {exception.Message}");
            };

            this.ShowUserFeedback("Report a problem",
                "Please describe the problem ", sendFeedBack,
                notSendFeedBack);
        };

        this.ShowConfirm("An error has occurred when processing purchase!", title: "Error",
            cancelCallback: userFeedBack, textConfirm: "Ok");
    }

    private void OnPurchaseIAPFailureDescription(Product product, PurchaseFailureDescription description)
    {
        Debug.Log(
            $"purchase item failed: <{product.definition.id}> - <{description.message}> - <{description.reason}>");
        this.HideApiLoadingScreen();

        // Both failure handlers turn the store's failure reason into user-facing text through the
        // same helper.
        var reason = InAppPurchaseInstance.GetPurchaseFailReason(description.reason);
        this.ShowConfirm(reason, title: "Purchase Error", textConfirm: "OK");
    }

    private void OnPurchaseIAPFailureReason(Product product, PurchaseFailureReason reason)
    {
        Debug.Log($"purchase item failed: <{product.definition.id}> - <{reason}> - <{reason}>");
        this.HideApiLoadingScreen();

        var reasonText = InAppPurchaseInstance.GetPurchaseFailReason(reason);
        this.ShowConfirm(reasonText, title: "Purchase Error", textConfirm: "OK");
    }

    private void OnPurchaseIAPSuccess(IShopItemData item, PurchaseEventArgs args)
    {
        this.HideApiLoadingScreen();

        ApplyItemBenefits(item);
        PostPurchaseIAPTrackEvent(item);
    }
    
    private void PostPurchaseNonIAPTrackEvent(IShopItemData item)
    {
        // The event id is derived from the item name, and the item price is sent as the event
        // value.
        var trackingData = new BaseAirBridgeEventData($"{AirBridgeInstance.GetInAppPurchaseEventId(item.Name)}", item.Price);
        APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, trackingData);
    }

    private void PostPurchaseIAPTrackEvent(IShopItemData item)
    {
        
    }
}
