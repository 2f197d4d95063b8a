/*
 * Lays out a horizontal row of shop pack items. SetData shows or hides the section, then
 * ApplyShopItems fills it, then ApplySize sets its width. ApplyShopItems reuses the instances kept
 * in shopItems across calls, instantiates new ones from per-item prefabs only when the pool runs
 * short, and hides the surplus instead of destroying it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;
public class SpecialPackSection : AShopSection
{
    [SerializeField]
    private Transform itemHolder;
    [SerializeField]
    private HorizontalLayoutGroup horizontalLayoutGroup;
    [SerializeField]
    private RectTransform sectionRectTransform;
    /// <summary>
    /// Pool of instantiated items; slot n holds the n-th data entry that has a prefab.
    /// </summary>
    private List<AShopItem> shopItems = new List<AShopItem>();
    public override void SetData(int sectionId, string sectionName, LayoutType layoutType, IEnumerable<IShopItemData> data, Func<IShopItemData, string> getLocalItemPrice, Predicate<IShopItemData> isItemPurchased, Func<IShopItemData, AShopItem> getItemPrefab)
    {
        SectionId = sectionId;
        var sectionDefaultSize = this.sectionRectTransform.sizeDelta;

        int count = data.Count();
        // Counts the raw data, so entries later skipped for lacking a prefab still keep the
        // section visible.
        this.gameObject.SetActive(count > 0);
        ApplyShopItems(data, getLocalItemPrice, isItemPurchased, getItemPrefab);
        this.ApplySize(shopItems);
        IsInitComplete = true;
    }
    private void ApplySize(IEnumerable<AShopItem> shopItems)
    {
        float currentWidth = 0;
        float currentHeight = 0;
        foreach (var item in shopItems)
        {
            var itemSize = item.GetSize();
            // Sums over every pooled item, hidden ones included; three 200-wide items with spacing
            // 10 and padding 20+20 give 3*210+40 = 670. Height stays 0.
            currentWidth += itemSize.x + horizontalLayoutGroup.spacing;
        }
        currentWidth += horizontalLayoutGroup.padding.left + horizontalLayoutGroup.padding.right;

        sectionRectTransform.sizeDelta = new Vector2(currentWidth, currentHeight);
    }
    private void ApplyShopItems(IEnumerable<IShopItemData> data, Func<IShopItemData, string> getLocalItemPrice, Predicate<IShopItemData> isItemPurchased, Func<IShopItemData, AShopItem> getItemPrefab)
    {
        var itemData = data.ToList();
        int itemIndex = 0;
        for (int i = 0; i < itemData.Count; i++)
        {
            var prefab = getItemPrefab(itemData[i]);
            // Entries without a prefab take no pool slot.
            if (prefab == null) continue;
            AShopItem shopItem;

            if (itemIndex < shopItems.Count)
            {
                // A reused instance is not checked against the prefab this entry asks for.
                shopItem = shopItems[itemIndex];
                shopItem.gameObject.SetActive(true);
            }
            else
            {
                shopItem = Instantiate(getItemPrefab(itemData[i]), itemHolder);
                shopItems.Add(shopItem);
            }
            shopItem.SetData(itemData[i], getLocalItemPrice, isItemPurchased);
            shopItem.onSelect = this.onItemSelect;
            itemIndex++;
        }

        // Leftover instances are hidden and unhooked so they cannot raise selection events.
        for (int i = itemIndex; i < shopItems.Count; i++)
        {
            shopItems[i].gameObject.SetActive(false);
            shopItems[i].onSelect = null;
        }
    }
}
