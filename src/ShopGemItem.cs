/*
 * A single-entry shop card. SetData fills the amount, price, daily-limit state, ad markers and
 * first-time bonus. It then starts the icon load and both VFX loads without awaiting them, and
 * finally rebuilds the price layout a frame stage later. Clicks forward the stored entry to
 * onSelect. ShopGemItemData is a plain holder with public fields.
 */
using Cysharp.Threading.Tasks;
using CombatSystem.GamePlay;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopGemItem : AShopItem
{
    [SerializeField] private TMP_Text textItemValue;
    [SerializeField] private RawImage imgItemIcon;
    [SerializeField] private TMP_Text textItemPrice;
    [SerializeField] private Image imageAd;
    [SerializeField] private Image adTag;
    [SerializeField] private GameObject firstTimeHolder;
    [SerializeField] private GameObject holderMiraiBonus;
    [SerializeField] private TMP_Text textFirstTimeBonus;
    [SerializeField] private string firstTimeBonusFormat = "1st time +{0}";
    [SerializeField] private string freeText = "FREE";
    [SerializeField] private HorizontalLayoutGroup priceTextGroup;
    [SerializeField] private RectTransform vfxBackHolder;
    [SerializeField] private RectTransform vfxFrontHolder;
    [SerializeField] private Button button;
    [SerializeField] private GameObject disabledObject;
    [SerializeField] private TMP_Text textLimitation;
    [SerializeField] private string textLimitationFormat = "{0}/{1}";
    [SerializeField] private Color normalTextLimitationColor;
    [SerializeField] private Color outOfStockTextLimitationColor;

    private void Start()
    {
        button.onClick.AddListener(OnItemClicked);
    }

    private void OnDestroy()
    {
        button.onClick.RemoveListener(OnItemClicked);
    }
    private void OnItemClicked()
    {
        if (ShopItemData == null)
        {
            return;
        }

        onSelect?.Invoke(this, ShopItemData);
    }

    /// <summary>
    /// An empty path only clears the holder. The holder is cleared again after the await, so a
    /// prefab added meanwhile by an overlapping call is removed before this one is instantiated.
    /// </summary>
    private async void LoadVfxBack(string vfxPath)
    {
        ClearHolder(vfxBackHolder);
        if (string.IsNullOrEmpty(vfxPath))
        {
            return;
        }
        var prefab = await GraphicLoader.Instance.LoadVfxAsync(vfxPath);
        if (prefab == null)
        {
            return;
        }
        ClearHolder(vfxBackHolder);
        Instantiate(prefab, vfxBackHolder);
    }
    /// <summary>
    /// Same flow as LoadVfxBack, applied to the front holder.
    /// </summary>
    private async void LoadVfxFront(string vfxPath)
    {
        ClearHolder(vfxFrontHolder);
        if (string.IsNullOrEmpty(vfxPath))
        {
            return;
        }
        var prefab = await GraphicLoader.Instance.LoadVfxAsync(vfxPath);
        if (prefab == null)
        {
            return;
        }
        ClearHolder(vfxFrontHolder);
        Instantiate(prefab, vfxFrontHolder);
    }

    /// <summary>
    /// The loaded texture is assigned even if it is null, and then the image is resized to native
    /// size.
    /// </summary>
    private async void ApplyImageIcon(string path)
    {
        imgItemIcon.texture = await GraphicLoader.Instance.LoadTextureAsync(path);
        imgItemIcon.SetNativeSize();
    }

    /// <summary>
    /// async void; ItemAmount must have at least one element. A price of 0 shows freeText;
    /// otherwise textPriceFormat receives the price and the upper-cased local price.
    /// </summary>
    public override async void SetData(IShopItemData itemData, Func<IShopItemData, string> getLocalItemPrice, Predicate<IShopItemData> hasPurchased)
    {
        if (itemData == null)
        {
            Debug.LogError("gem item data == null");
            return;
        }
        ShopItemData = itemData;
        ShopItemId = itemData.Id;
        textItemValue.text = itemData.ItemAmount[0].ToString();
        textItemPrice.text = itemData.Price == 0 ? freeText : string.Format(textPriceFormat, itemData.Price, getLocalItemPrice(itemData).ToUpper());

        // With Limit 5 and 2 bought today the counter reads "3/5" in the normal color with the
        // overlay hidden. At 5 bought it reads "0/5" in the out-of-stock color with the overlay
        // shown. A Limit of 0 or less hides the counter and makes the button interactable.
        if (itemData.Limit > 0)
        {
            disabledObject.gameObject.SetActive(itemData.TodayPurchasedCount >= itemData.Limit);
            textLimitation.text = string.Format(textLimitationFormat, itemData.Limit - itemData.TodayPurchasedCount, itemData.Limit);
            textLimitation.color = itemData.TodayPurchasedCount < itemData.Limit ? normalTextLimitationColor : outOfStockTextLimitationColor;
            textLimitation.gameObject.SetActive(true);
        }
        else
        {
            button.interactable = true;
            disabledObject.gameObject.SetActive(false);
            textLimitation.gameObject.SetActive(false);
        }

        imageAd.gameObject.SetActive(itemData.UseAd);
        if (adTag != null)
        {
            adTag.gameObject.SetActive(itemData.UseAd);
        }
        // The price group stays disabled until the LastPostLateUpdate stage of the player loop,
        // then is re-enabled and rebuilt at once.
        priceTextGroup.enabled = false;
        ApplyImageIcon(itemData.IconPath);
        LoadVfxBack(itemData.VfxBackPath);
        LoadVfxFront(itemData.VfxFrontPath);
        // The first-time bonus shows only when bonus items exist, the entry isn't ad-based, and it
        // was never bought. BonusItemAmount[0] is read only when BonusItem is non-empty; otherwise
        // the text gets 0.
        firstTimeHolder.SetActive(itemData.BonusItem?.Count > 0 && !itemData.UseAd && itemData.AllPurchaseCount == 0);
        holderMiraiBonus.SetActive(false);
        textFirstTimeBonus.text = string.Format(firstTimeBonusFormat, itemData.BonusItem?.Count > 0 ? itemData.BonusItemAmount[0] : 0);
        await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
        priceTextGroup.enabled = true;
        LayoutRebuilder.ForceRebuildLayoutImmediate(priceTextGroup.transform as RectTransform);
    }
}

public class ShopGemItemData
{
    public string itemId;
    public uint itemValue;
    public long itemPrice;
    public bool useAd;
    public string itemIconPath;
    public bool wasPurchased;
    public uint fistTimePurchaseBonusValue;
}
