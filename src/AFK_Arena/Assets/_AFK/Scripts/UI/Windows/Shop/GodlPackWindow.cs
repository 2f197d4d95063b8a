/*
 * A popup window that sells a single shop pack. When properties are set, it resolves the item
 * through the overridable SetItemData, fills in the cost and first reward amount, and hides the
 * end-time display. Buying is routed by payment type through PurchaseHandle. Every successful path
 * posts a tracking event, closes the window, runs the overridable Success, and shows the reward
 * popup. Subclasses such as the equipment pack window change only the key and the post-purchase
 * hook.
 */
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class GodlPackWindow : AWindowController<GoldPackProperties>
{
    protected ShopViewModel shopViewModel => APIManager.Data.ShopViewModel;
    [SerializeField]
    private Button btnClose;
    [SerializeField]
    private Button btnBuy;
    [SerializeField]
    private TMP_Text txtReward;
    [SerializeField]
    private TMP_Text txtTimeEnd;
    [SerializeField]
    private TMP_Text txtCost;
    protected IShopItemData shopItemData;
    private MainMenuUiManager mainmenuManager;
    private PurchaseHandle purchaseHandle = new PurchaseHandle();
    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        SetItemData();
        // When the pack is missing, the labels keep their previous text and the buy button does
        // nothing.
        if (shopItemData == null)
        {
            Debug.Log("Gold pack not found");
        }
        else
        {
            SetCost(shopItemData);
            if (shopItemData.ItemAmount.Count > 0)
            {
                // Only the first reward amount is shown; amounts starting with 500 display "+500".
                txtReward.text = $"+{shopItemData.ItemAmount[0]}";
            }
            this.txtTimeEnd.transform.parent?.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Only store-bought items get the "USD" prefix; for example, a price of 4.99 renders as "USD
    /// 4.99".
    /// </summary>
    private void SetCost(IShopItemData data)
    {
        var currency = string.Empty;
        if (!data.UseAd && !data.UseGameItem)
        {
            currency = "USD";
        }
        this.txtCost.text = $"{currency} {data.Price}";
    }
    protected override void AddListeners()
    {
        base.AddListeners();
        this.btnBuy.onClick.AddListener(this.BuyClicked);
        this.btnClose.onClick.AddListener(this.CloseClicked);
    }
    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        this.btnBuy.onClick.RemoveAllListeners();
        this.btnClose.onClick.RemoveAllListeners();
    }
    private void BuyClicked()
    {
        if (shopItemData == null)
        {
            return;
        }
        this.Buy(shopItemData);
    }
    private void Buy(IShopItemData itemData)
    {
        if (itemData != null)
        {
            if (itemData.UseAd)
            {
                this.purchaseHandle.WatchAd(itemData, this.PurchaseSuccess);
            }
            else if (itemData.UseGameItem)
            {
                this.purchaseHandle.PurchaseNonIap(itemData, this.PurchaseSuccess);
            }
            else
            {
                // The IAP success callback receives no item, so the PurchaseSuccess steps are
                // repeated here with the captured item.
                this.purchaseHandle.PurchaseIap(itemData, () =>
                {
                    APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData(AirBridgeInstance.GetInAppPurchaseEventId(itemData.GetStoreIapProduct()), itemData.Price));
                    this.BuySuccess();
                    RewardCollectedPopup.SetRewardPopup(itemData);
                });
            }
        }
    }
    private void PurchaseSuccess(IShopItemData data)
    {
        APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData(AirBridgeInstance.GetInAppPurchaseEventId(data.GetStoreIapProduct()), data.Price));
        this.BuySuccess();
        RewardCollectedPopup.SetRewardPopup(data);
    }
    /// <summary>
    /// The window closes before Success runs, so subclass hooks run after UI_Close.
    /// </summary>
    private void BuySuccess()
    {
        this.UI_Close();
        Success();
    }
    /// <summary>
    /// Looks the manager up on first use and caches it for later calls.
    /// </summary>
    protected MainMenuUiManager GetMainMenuManager()
    {
        if (this.mainmenuManager == null)
        {
            this.mainmenuManager = FindAnyObjectByType<MainMenuUiManager>();
        }
        return mainmenuManager;
    }
    private void CloseClicked()
    {
        this.UI_Close();
    }
    public virtual void SetItemData()
    {
        if (shopViewModel.DicShopItemById.ContainsKey(ShopViewModel.goldPack))
        {
            this.shopItemData = shopViewModel.DicShopItemById[ShopViewModel.goldPack];
        }
    }
    /// <summary>
    /// Removing the key from the local dictionary means a later SetItemData finds no pack, and the
    /// main menu entry button is hidden.
    /// </summary>
    public virtual void Success()
    {
        this.shopViewModel.DicShopItemById.Remove(ShopViewModel.goldPack);
        this.GetMainMenuManager().GetMainmenuWindown().ActiveGoldPackButton(false);
    }
}
