/*
 * Shop entry that fills its title, price, purchase limit, reward slots, icon and optional front
 * effect from one item's data, and reports a buy click to whoever listens on onSelect. SetData is
 * async void: the text and reward slots fill at once, while the icon, the stored item data and the
 * effect wait for the icon texture to load. Until that load finishes, ShopItemData may still be
 * null or hold the previous item, and OnBuyClick checks for null before it reports anything.
 */
using System;
using System.Collections.Generic;
using CombatSystem.GamePlay;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShopRazerItem : AShopItem
{
    [SerializeField] private RawImage ImageIcon;
    [SerializeField] private TextMeshProUGUI TextTitle;
    [SerializeField] private TextMeshProUGUI TextPrice;
    [SerializeField] private TextMeshProUGUI TextLimit;
    [SerializeField] private GameObject LimitTimeHolder;
    [SerializeField] private RectTransform VfxHolderFront;
    [SerializeField] private Button ButtonBuy;
    [SerializeField] private List<ShopRazerRewardItem> RewardItems;

    private void OnEnable()
    {
        ButtonBuy.onClick.AddListener(OnBuyClick);
    }

    private void OnDisable()
    {
        ButtonBuy.onClick.RemoveListener(OnBuyClick);
    }

    public override async void SetData(
        IShopItemData shopItemData,
        Func<IShopItemData, string> getLocalItemPrice,
        Predicate<IShopItemData> isPurchased
    )
    {
        TextTitle.text = shopItemData.Name;
        TextPrice.text = $"{shopItemData.Price} {getLocalItemPrice(shopItemData)}";

        // Plural form follows Limit, e.g. Limit 3 gives "3 times/" plus LimitType, and Limit 1
        // gives "1 time/".
        TextLimit.text = $"{shopItemData.Limit} {(shopItemData.Limit > 1 ? "times" : "time")}/{shopItemData.LimitType}";
        // A Limit of 0 or less hides the limit display.
        LimitTimeHolder.SetActive(shopItemData.Limit > 0);

        var count = shopItemData.ItemIds.Count;
        // Fills one slot per reward item and hides the rest. With 2 item ids and 4 slots, slots 0
        // and 1 are filled and slots 2 and 3 are turned off. ItemAmountDisplay is read with the
        // same index as ItemIds.
        for (var i = 0; i < RewardItems.Count; i++)
        {
            if (i < count)
            {
                RewardItems[i].SetData(shopItemData.ItemIds[i], shopItemData.ItemAmountDisplay[i]);
            }

            RewardItems[i].gameObject.SetActive(i < count);
        }
        // Everything below runs only after the icon texture has loaded.
        ImageIcon.texture = await GraphicLoader.Instance.LoadTextureAsync(shopItemData.IconPath);
        ImageIcon.SetNativeSize();
        // Set only after the icon load, so a buy click before this point is ignored or reports the
        // previously set item.
        ShopItemData = shopItemData;
        ShopItemId = shopItemData.Id;
        LoadVfxFront(shopItemData.VfxFrontPath);
    }

    /// <summary>
    /// Async void, so SetData does not wait for the effect to load.
    /// </summary>
    private async void LoadVfxFront(string vfxPath)
    {
        // Items with no effect path get no effect.
        if (string.IsNullOrEmpty(vfxPath)) return;
        var gameObject = await GraphicLoader.Instance.LoadVfxAsync(vfxPath);
        if (gameObject == null) return;
        // The effect is instantiated as a child of VfxHolderFront.
        Instantiate(gameObject, VfxHolderFront);
    }

    private void OnBuyClick()
    {
        if (ShopItemData == null) return;
        onSelect?.Invoke(this, ShopItemData);
    }
}
