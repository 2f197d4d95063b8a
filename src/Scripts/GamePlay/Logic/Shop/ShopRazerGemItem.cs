/*
 * A shop tile for pack items that shows the display amount, price, daily purchase limit, icon and
 * two effect layers, and reports clicks through onSelect. SetData sets the text and limit state at
 * once. It starts the icon and effect loads without waiting for them. It then yields to the end of
 * the frame before turning the price layout group back on and rebuilding it. Unlike the gold tile,
 * it has no free-price text and no price-type icon.
 */
using System;
using Core.Optional;
using Cysharp.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShopRazerGemItem : AShopItem
{
    [SerializeField] private TMP_Text textItemValue;
    [SerializeField] private RawImage imgItemIcon;
    [SerializeField] private TMP_Text textItemPrice;
    
    [SerializeField] private HorizontalLayoutGroup priceTextGroup;

    [SerializeField] private RectTransform vfxBackHolder;
    [SerializeField] private RectTransform vfxFrontHolder;

    [SerializeField] private Button button;
    [SerializeField] private TMP_Text textLimitation;
    [SerializeField] private GameObject disabledObject;
    [SerializeField] private Color normalTextLimitationColor;
    [SerializeField] private Color outOfStockTextLimitationColor;

    [SerializeField] private string textLimitationFormat = "{0}/{1}";
    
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
        // Ignores clicks before any data is stored, so this handler never passes null data.
        if(ShopItemData == null) return;
        onSelect?.Invoke(this, ShopItemData);
    }
    
    /// <summary>
    /// Clears before the path check so a reused tile loses its old effect. It clears again after
    /// the load in case another call filled the holder in the meantime.
    /// </summary>
    private async void LoadVfxBack(string vfxPath)
    {
        ClearHolder(vfxBackHolder);
        if (string.IsNullOrEmpty(vfxPath)) return;
        var gameObject = await GraphicLoader.Instance.LoadVfxAsync(vfxPath);
        if (gameObject == null) return;
        ClearHolder(vfxBackHolder);
        Instantiate(gameObject, vfxBackHolder);
    }
    
    /// <summary>
    /// Same pattern as LoadVfxBack, applied to the front holder.
    /// </summary>
    private async void LoadVfxFront(string vfxPath)
    {
        ClearHolder(vfxFrontHolder);
        if (string.IsNullOrEmpty(vfxPath)) return;
        var gameObject = await GraphicLoader.Instance.LoadVfxAsync(vfxPath);
        if (gameObject == null) return;
        ClearHolder(vfxFrontHolder);
        Instantiate(gameObject, vfxFrontHolder);
    }
    
    /// <summary>
    /// SetNativeSize runs only after the awaited texture arrives.
    /// </summary>
    private async void ApplyImageIcon(string path)
    {
        imgItemIcon.texture = await GraphicLoader.Instance.LoadTextureAsync(path);
        imgItemIcon.SetNativeSize();
    }

    public override async void SetData(IShopItemData itemData, Func<IShopItemData, string> getLocalItemPrice, Predicate<IShopItemData> hasPurchased)
    {
        if (itemData == null)
        {
            Debug.LogError("gem item data == null");
            return;
        }

        ShopItemData = itemData;
        ShopItemId = itemData.Id;
        // Reads ItemAmountDisplay rather than ItemAmount and shows its first entry.
        textItemValue.text = itemData.ItemAmountDisplay[0].ToString();
        // The price is formatted even when it is 0, so getLocalItemPrice is called on every
        // SetData.
        textItemPrice.text = string.Format(textPriceFormat, itemData.Price, getLocalItemPrice(itemData).ToUpper());
        
        // A Limit of 0 or less hides the counter and overlay. A limit of 3 with 1 bought shows 2/3
        // in the normal colour.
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

        // Turned off after the price text is set and back on after the LastUpdate yield, so the
        // rebuild sees the new text.
        priceTextGroup.enabled = false;
        
        ApplyImageIcon(itemData.IconPath);
        LoadVfxBack(itemData.VfxBackPath);
        LoadVfxFront(itemData.VfxFrontPath);
        
        // The icon and effect loads above may still be running here.
        await UniTask.Yield(PlayerLoopTiming.LastUpdate);
        priceTextGroup.enabled = true;
        LayoutRebuilder.ForceRebuildLayoutImmediate(priceTextGroup.transform as RectTransform);
    }
}
