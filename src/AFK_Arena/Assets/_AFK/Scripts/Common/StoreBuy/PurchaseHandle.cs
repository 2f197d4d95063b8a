/*
 * Holds the three ways a shop item is bought: a rewarded ad, a server-side non-IAP purchase, and a
 * store IAP purchase. The ad path checks availability and posts a ShowAds event. When the ad
 * closes with a reward, it continues into PurchaseNonIap, so ad packs are granted through the same
 * server call as game-item packs. The IAP path posts a PurchaseIapProduct event whose callbacks
 * come back into this class. Each flow shows the API loading screen before the asynchronous work
 * and hides it in every outcome handler, then reports failures through confirm dialogs.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
public class PurchaseHandle
{
    /// <summary>
    /// The caller's buySuccess runs only after the ad finishes with a reward and the later server
    /// purchase succeeds; an ad error is only logged.
    /// </summary>
    public void WatchAd(IShopItemData item, System.Action<IShopItemData> buySuccess = null)
    {
        if (!GoogleAdService.Instance.CanShowAd(AdType.Rewarded, item.AdItemName))
        {
            UIPetopiaExtionsion.ShowConfirm(this, "Cannot watch ads for now!\nPlease try again later", "", null, true, false, null, "Ok", "Cancel", true);
            return;
        }
        var data = new ShowAdEventData(AdType.Rewarded, item.AdItemName, (reward) => this.OnAdClosed(reward, item, buySuccess), (error) => { Debug.LogError(error); });
        APIEventManager.Dispatcher.PostEvent(EventID.ShowAds, data);
    }
    void OnAdClosed(ShowAdEventData reward, IShopItemData item, System.Action<IShopItemData> buySuccess)
    {
        // Closing the ad before the reward is granted ends the flow here, with no purchase
        // request.
        if (!reward.isRewarded)
        {
            UIPetopiaExtionsion.ShowConfirm(this, "You didn't finish the reward ads", "Notice", null, true, false, null, "Ok", "Cancel", true);
            return;
        }

        this.PurchaseNonIap(item, buySuccess);
    }
    /// <summary>
    /// The caller's success takes no arguments. All four store outcomes (success, failure
    /// description, failure reason, exception) are wrapped so that each handler can hide the
    /// loading screen shown below.
    /// </summary>
    public void PurchaseIap(IShopItemData item, System.Action success = null)
    {
        Debug.Log("Purchase item by using IAP store " + item.Id);

        this.ShowApiLoadingScreen();

        var success1 = new System.Action<PurchaseEventArgs>(args =>
        {
            this.OnPurchaseIAPSuccess(item, args, success);
        });
        var failDes = new System.Action<Product, PurchaseFailureDescription>((product, description) =>
            {
                this.OnPurchaseIAPFailureDescription(item, product, description);
            }
        );
        var failReason = new System.Action<Product, PurchaseFailureReason>((product, reason) =>
            {
                this.OnPurchaseIAPFailureReason(item, product, reason);
            }
        );
        var fail = new System.Action<Product, System.Exception>((product, exception) =>
        {
            this.OnPurchaseFailWithException(product, exception);
        });
        var purchase = new PurchaseProductEventData(item.GetStoreIapProduct(), success1, failDes, failReason, fail);
        // The item's price travels on the event data next to the store product.
        purchase.price = item.Price;
        APIEventManager.Dispatcher.PostEvent(EventID.PurchaseIapProduct, purchase);
    }
    private async void OnPurchaseFailWithException(Product product, System.Exception exception)
    {
        this.HideApiLoadingScreen();

        await UniTask.Delay(150);
        // This exception type gets only its own message, with no option to report.
        if (exception is ProcessingIAPTooLong)
        {
            UIPetopiaExtionsion.ShowConfirm(this, exception.Message, "Notice", null, true, false, null, "Ok", "Cancel", true);
            return;
        }
        // For any other exception, pressing Ok on the error dialog opens a feedback form.
        // Submitting it sends the receipt and exception message along with the user's email, name
        // and comment; cancelling only logs the receipt and message.
        var click = new System.Action(() =>
         {
             var submitDone = new System.Action<string, string, string>((email, name, comment) =>
             {
                 ToastNew.Show("Thank you for report a problem", 1.5f);
                 SentryInstance.UserFeedBack($"UserFeedback IAP Failed: {product.receipt} | {exception.Message}", email, name, comment);
             });
             var cacel = new System.Action(() =>
             {
                 Logger.SentryDebugLog("Validate Failed: " + product.receipt + " | " + exception.Message);
             });
             UIPetopiaExtionsion.ShowUserFeedback(this, "Report a problem", "Please describe the problem ", submitDone, cacel);
         });

        UIPetopiaExtionsion.ShowConfirm(this, "An error has occurred when processing purchase!", "Error", click, true, false, null, "Ok", "Cancel", true);
    }
    /// <summary>
    /// Exceptions are caught and shown, not rethrown, and because the method is async void, callers
    /// cannot await it. buySuccess runs only if the server call completes without throwing.
    /// </summary>
    public async void PurchaseNonIap(IShopItemData item, System.Action<IShopItemData> buySuccess = null)
    {
        try
        {
            this.ShowApiLoadingScreen();
            await APIManager.Data.ShopViewModel.PurchaseNonIAp(item.Id);
            this.HideApiLoadingScreen();
            buySuccess?.Invoke(item);
        }
        catch (System.Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }
    /// <summary>
    /// Follows the same flow as PurchaseNonIap but calls the view model's BuyTest endpoint.
    /// </summary>
    public async void BuyTest(IShopItemData item, System.Action<IShopItemData> buySuccess = null)
    {
        try
        {
            this.ShowApiLoadingScreen();
            await APIManager.Data.ShopViewModel.BuyTest(item.Id);
            this.HideApiLoadingScreen();
            buySuccess?.Invoke(item);
        }
        catch (System.Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }
    /// <summary>
    /// The caller's success callback runs before the purchase tracking hook.
    /// </summary>
    public void OnPurchaseIAPSuccess(IShopItemData item, PurchaseEventArgs args, System.Action success = null)
    {
        this.HideApiLoadingScreen();
        success?.Invoke();
        this.PostPurchaseTrackEvent(item);
    }
    private void PostPurchaseTrackEvent(IShopItemData item)
    {

    }
    public void OnPurchaseIAPFailureDescription(IShopItemData item, Product product, PurchaseFailureDescription description)
    {
        Debug.Log($"purchase item failed: <{product.definition.id}> - <{description.message}> - <{description.reason}>");

        this.HideApiLoadingScreen();
        // The store's failure reason is turned into the message shown to the player.
        var fail = InAppPurchaseInstance.GetPurchaseFailReason(description.reason);
        UIPetopiaExtionsion.ShowConfirm(this, fail, "Purchase Error", null, true, false, null, "OK", "Cancel", true);
    }

    public void OnPurchaseIAPFailureReason(IShopItemData item, Product product, PurchaseFailureReason reason)
    {
        Debug.Log($"purchase item failed: <{product.definition.id}> - <{reason}> - <{reason}>");

        this.HideApiLoadingScreen();
        // Same handling as the failure-description overload, but starting from the bare reason
        // enum.
        var fail = InAppPurchaseInstance.GetPurchaseFailReason(reason);
        UIPetopiaExtionsion.ShowConfirm(this, fail, "Purchase Error", null, true, false, null, "OK", "Cancel", true);
    }
}
