/*
 * Buys Unity IAP products one at a time and confirms each to the store only after the game server
 * accepts its receipt. Initialize builds the product catalogue and awaits the store's
 * OnInitialized or OnInitializeFailed callback through initializeSource. A request arrives as a
 * PurchaseIapProduct event, is held in currentPurchase and started with the store. The store then
 * calls ProcessPurchase or one of the OnPurchaseFailed overloads, and each takes the request back
 * out by product id. ProcessPurchase leaves the purchase pending while VerifyPurchase checks the
 * receipt against a timeout, then confirms it and calls the request's callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Helper.Singleton;
using ThirdPartyServices.Firebase;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

/// Payload of EventID.PurchaseIapProduct: the store product to buy and the callbacks for each way it can end.
public class PurchaseProductEventData
{
    public string productId;
    /// <summary>
    /// Sent with the IAP event after a verified purchase; callers assign it, because the
    /// constructor takes no price.
    /// </summary>
    public float price;
    public Action<PurchaseEventArgs> onSuccess;
    /// <summary>
    /// Each failure invokes only one of the two failure callbacks: the code prefers the one
    /// matching the store's callback and falls back to the other.
    /// </summary>
    public Action<Product, PurchaseFailureDescription> onFailDescription;
    public Action<Product, PurchaseFailureReason> onFailReason;
    /// <summary>
    /// Gets ProcessingIAPTooLong when verification outruns the timeout, or the exception that
    /// verification threw.
    /// </summary>
    public Action<Product, Exception> onError;

    public PurchaseProductEventData(string productId, Action<PurchaseEventArgs> onSuccess,
        Action<Product, PurchaseFailureDescription> onFailDescription, Action<Product, PurchaseFailureReason> onFailReason,
        Action<Product, Exception> onError)
    {
        this.productId = productId;
        this.onSuccess = onSuccess;
        this.onFailDescription = onFailDescription;
        this.onFailReason = onFailReason;
        this.onError = onError;
    }
}

/// The store took the payment but the server has not confirmed it in time; the items come once it does.
public class ProcessingIAPTooLong : Exception
{
    public ProcessingIAPTooLong() : base(
        "Your purchase is still being processed. The items will be delivered as soon as it is confirmed.")
    {
    }
}

/// Unity IAP store listener: buys the products asked for with EventID.PurchaseIapProduct and has every paid
/// receipt verified by the game server before the purchase is confirmed to the store and to the caller.
public class InAppPurchaseInstance : Singleton<InAppPurchaseInstance>, IDetailedStoreListener
{
    /// <summary>
    /// 30 seconds; after this the caller is told the purchase is still processing, but verification
    /// keeps running.
    /// </summary>
    private const int VerifyTimeoutMilliseconds = 30000;

    private IStoreController storeController;
    /// <summary>
    /// Shared by concurrent Initialize calls so the store is initialized once; it is reset to null
    /// on failure so a later call tries again.
    /// </summary>
    private UniTaskCompletionSource initializeSource;
    /// <summary>
    /// The one purchase in flight; a new request is refused while it is set, and TakeRequest clears
    /// it.
    /// </summary>
    private PurchaseProductEventData currentPurchase;

    public bool IsInitialized => storeController != null;

    /// <summary>
    /// Sent with the receipt; every platform other than the iPhone player, the editor included,
    /// reports android.
    /// </summary>
    private static string StoreSource => Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "android";

    protected override void Awake()
    {
        base.Awake();
        // base.Awake only schedules a duplicate's destruction, so this return keeps a duplicate
        // from registering a second listener.
        if (Instance != this) return;
        DontDestroyOnLoad(gameObject);
        APIEventManager.Dispatcher.RegisterListener(EventID.PurchaseIapProduct, OnPurchaseIapProduct);
    }

    private void OnDestroy()
    {
        APIEventManager.Dispatcher.RemoveListener(EventID.PurchaseIapProduct, OnPurchaseIapProduct);
    }

    public static string GetPurchaseFailReason(PurchaseFailureReason reason)
    {
        switch (reason)
        {
            case PurchaseFailureReason.PurchasingUnavailable: return "Purchasing is not available right now.";
            case PurchaseFailureReason.ExistingPurchasePending: return "A previous purchase is still being processed. Please try again later.";
            case PurchaseFailureReason.ProductUnavailable: return "This product is not available for purchase.";
            case PurchaseFailureReason.SignatureInvalid: return "The purchase could not be verified.";
            case PurchaseFailureReason.UserCancelled: return "The purchase was cancelled.";
            case PurchaseFailureReason.PaymentDeclined: return "The payment was declined.";
            case PurchaseFailureReason.DuplicateTransaction: return "This purchase has already been made.";
            default: return "Something went wrong with the purchase. Please try again later.";
        }
    }

    public async UniTask Initialize(RemoteConfigIapData products)
    {
        // Returns at once if already initialized; a failed initialization also ends the await
        // without throwing, so callers check IsInitialized afterwards.
        if (IsInitialized) return;
        if (initializeSource == null)
        {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            AddProducts(builder, products?.consumable, ProductType.Consumable);
            AddProducts(builder, products?.nonconsumable, ProductType.NonConsumable);
            AddProducts(builder, products?.subscriptions, ProductType.Subscription);
            initializeSource = new UniTaskCompletionSource();
            UnityPurchasing.Initialize(this, builder);
        }

        await initializeSource.Task;
    }

    private static void AddProducts(ConfigurationBuilder builder, List<string> ids, ProductType type)
    {
        // Null lists add nothing and empty ids are skipped, so a missing remote config section
        // only yields a smaller catalogue.
        foreach (var id in ids ?? new List<string>())
        {
            if (!string.IsNullOrEmpty(id)) builder.AddProduct(id, type);
        }
    }

    public bool CheckPurchasedNonConsumable(string productId)
    {
        // False when the store is not initialized, the id is unknown, the product is not
        // non-consumable or it has no receipt.
        var product = storeController?.products.WithID(productId);
        return product != null && product.definition.type == ProductType.NonConsumable && product.hasReceipt;
    }

    public void RestorePurchase(Action<bool, string> callback)
    {
        if (!IsInitialized)
        {
            callback?.Invoke(false, GetPurchaseFailReason(PurchaseFailureReason.PurchasingUnavailable));
            return;
        }

        // Counts the non-consumable and subscription products that hold a receipt; nothing is
        // requested from the store.
        var restored = storeController.products.all.Count(p => p.definition.type != ProductType.Consumable && p.hasReceipt);
        callback?.Invoke(true, $"{restored} purchase(s) restored");
    }

    private void OnPurchaseIapProduct(object obj)
    {
        var data = (PurchaseProductEventData)obj;
        // Refused with PurchasingUnavailable when not initialized, or ExistingPurchasePending
        // while another purchase is in flight; currentPurchase is left untouched.
        if (!IsInitialized || currentPurchase != null)
        {
            var reason = IsInitialized ? PurchaseFailureReason.ExistingPurchasePending : PurchaseFailureReason.PurchasingUnavailable;
            Debug.LogWarning($"IAP: cannot buy {data.productId}: {reason}");
            // The product passed here is null when the store is not initialized.
            if (data.onFailReason != null) data.onFailReason(storeController?.products.WithID(data.productId), reason);
            else data.onFailDescription?.Invoke(null, new PurchaseFailureDescription(data.productId, reason, GetPurchaseFailReason(reason)));
            return;
        }

        // Set before InitiatePurchase so the store callbacks find the request whenever they come.
        currentPurchase = data;
        storeController.InitiatePurchase(data.productId);
    }

    private PurchaseProductEventData TakeRequest(string productId)
    {
        // A purchase with no matching request, such as one the store delivers without a request
        // from this session, gets null: it is still verified and confirmed, but no caller is told.
        if (currentPurchase == null || currentPurchase.productId != productId) return null;
        var request = currentPurchase;
        currentPurchase = null;
        return request;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        Debug.Log($"IAP initialized with {controller.products.all.Length} products");
        initializeSource?.TrySetResult();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        OnInitializeFailed(error, null);
    }

    public void OnInitializeFailed(InitializationFailureReason error, string message)
    {
        Debug.LogWarning($"IAP initialization failed: {error} {message}");
        // Clearing the source before completing it lets the next Initialize call build a new
        // configuration, while callers already waiting return.
        var source = initializeSource;
        initializeSource = null;
        source?.TrySetResult();
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent)
    {
        // The request is taken now, synchronously, so a new purchase can start while this one is
        // being verified.
        VerifyPurchase(purchaseEvent, TakeRequest(purchaseEvent.purchasedProduct.definition.id)).Forget();
        // Pending keeps the transaction open with the store until ConfirmPendingPurchase runs
        // after verification.
        return PurchaseProcessingResult.Pending;
    }

    private async UniTaskVoid VerifyPurchase(PurchaseEventArgs purchaseEvent, PurchaseProductEventData request)
    {
        var product = purchaseEvent.purchasedProduct;
        var verify = VerifyReceipt(product);
        var tooLong = Task.Delay(VerifyTimeoutMilliseconds);
        // WhenAny also returns verify when it fails early, so only a real timeout takes this
        // branch.
        if (await Task.WhenAny(verify, tooLong) == tooLong)
        {
            request?.onError?.Invoke(product, new ProcessingIAPTooLong());
            // After the timeout the caller has been answered; the later outcome is only confirmed
            // to the store, with no success callback or IAP event.
            request = null;
        }

        try
        {
            // Rethrows a verification failure; the purchase is then not confirmed and stays
            // pending with the store.
            await verify;
        }
        catch (Exception e)
        {
            Debug.LogWarning($"IAP: receipt of {product.definition.id} was not verified: {e.Message}");
            request?.onError?.Invoke(product, e);
            return;
        }

        storeController.ConfirmPendingPurchase(product);
        if (request == null) return;
        if (AirBridgeInstance.Instance != null)
            AirBridgeInstance.Instance.SubmitIAPEvent(product.definition.id, request.price);
        request.onSuccess?.Invoke(purchaseEvent);
    }

    private static async Task VerifyReceipt(Product product)
    {
        await APIManager.Data.ShopViewModel.VerifyIapReceipt(product.receipt, StoreSource);
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Only the request for this product is answered; failures for other products are dropped.
        var request = TakeRequest(product?.definition.id);
        if (request == null) return;
        if (request.onFailReason != null) request.onFailReason(product, failureReason);
        else request.onFailDescription?.Invoke(product, new PurchaseFailureDescription(product?.definition.id, failureReason, GetPurchaseFailReason(failureReason)));
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureDescription failureDescription)
    {
        // Falls back to the description's product id when the store passes no product.
        var request = TakeRequest(product?.definition.id ?? failureDescription.productId);
        if (request == null) return;
        if (request.onFailDescription != null) request.onFailDescription(product, failureDescription);
        else request.onFailReason?.Invoke(product, failureDescription.reason);
    }
}
