/*
 * Builds a titled campaign section. SetData stores the id and title, then ApplyItems replaces any
 * previous item views with new ones for the data. Once the object is active, it sizes main to the
 * laid-out container's width.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;
using TMPro;

public class ShopCampaignSection : AShopSection
{
    [SerializeField] 
    private TMP_Text txtSection;
    [SerializeField]
    private RectTransform container;

    [SerializeField]
    private RectTransform main;
    private List<AShopItem> shopItems = new List<AShopItem>();

    public override void SetData(int id, string sectionName, LayoutType layoutType, IEnumerable<IShopItemData> data, Func<IShopItemData, string> getLocalItemPrice, Predicate<IShopItemData> isItemPurchased, Func<IShopItemData, AShopItem> getItemPrefab)
    {
        SectionId = id;
        txtSection.text = sectionName;
        ApplyItems(data, getItemPrefab, getLocalItemPrice, isItemPurchased);
    }

    private async void ApplyItems(IEnumerable<IShopItemData> datas, Func<IShopItemData, AShopItem> getItemPrefab, Func<IShopItemData, string> getLocalItemPrice, Predicate<IShopItemData> isItemPurchased)
    {
        // IsInitComplete stays false until the resize below finishes, which can be many frames
        // later while the section is inactive.
        IsInitComplete = false;
        foreach (var shopItem in shopItems)
        {
            Destroy(shopItem.gameObject);
        }
        shopItems.Clear();
        
        foreach (var data in datas)
        {
            var prefab = getItemPrefab.Invoke(data);
            if (prefab == null)
            {
                continue;
            }
            var shopItem = Instantiate(prefab, container);
            shopItems.Add(shopItem);
            shopItem.SetData(data, getLocalItemPrice, isItemPurchased);
            // The delegate is copied as it is now, so later reassigning onItemSelect does not
            // reach existing items.
            shopItem.onSelect = onItemSelect;
        }
        
        await UniTask.WaitUntil(() => gameObject.activeInHierarchy);

        LayoutRebuilder.ForceRebuildLayoutImmediate(container);

        var size = main.sizeDelta;
        // Only the width is copied: a container 1200 wide with main at 800×300 makes main
        // 1200×300.
        size.x = container.sizeDelta.x;
        main.sizeDelta = size;
        IsInitComplete = true;
    }
}
