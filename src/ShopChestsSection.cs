/*
 * Builds a section of chest cards by grouping entries whose id has exactly three
 * underscore-separated parts, keyed by the first part. Each group becomes one instantiated card,
 * whose shopItemDatas is filled before SetData and whose icon is awaited in turn. ApplyItems runs
 * async from SetData, so IsInitComplete stays false until all cards, icons and the final layout
 * are done.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopChetsSection : AShopSection
{
    [SerializeField] private TMP_Text txtSection;
    [SerializeField] private RectTransform container;
    [SerializeField] private RectTransform main;
    private List<AShopItem> shopItems = new List<AShopItem>();
    /// <summary>
    /// Key is the id segment before the first underscore; each list keeps the input order of its
    /// entries.
    /// </summary>
    private Dictionary<string, List<IShopItemData>> dicShopGroupById = new Dictionary<string, List<IShopItemData>>();
    public override void SetData(int id, string sectionName, LayoutType layoutType, IEnumerable<IShopItemData> data, Func<IShopItemData, string> getLocalItemPrice, Predicate<IShopItemData> isItemPurchased, Func<IShopItemData, AShopItem> getItemPrefab)
    {
        SectionId = id;
        txtSection.text = sectionName;
        ApplyItems(data, getItemPrefab, getLocalItemPrice, isItemPurchased);
    }

    private async void ApplyItems(IEnumerable<IShopItemData> datas, Func<IShopItemData, AShopItem> getItemPrefab, Func<IShopItemData, string> getLocalItemPrice, Predicate<IShopItemData> isItemPurchased)
    {
        // A repeat call destroys the previous cards and clears the groups before rebuilding.
        IsInitComplete = false;
        int i = 0;
        dicShopGroupById.Clear();
        foreach (var item in shopItems)
        {
            Destroy(item.gameObject);
        }
        shopItems.Clear();
        foreach (var data in datas)
        {
            var parse = data.Id.Split('_');
            // Ids without exactly three parts are dropped; e.g. "gold_1_a" joins group "gold", but
            // "gold_1" is skipped.
            if(parse.Length == 3)
            {
                if (dicShopGroupById.ContainsKey(parse[0]))
                {
                    dicShopGroupById[parse[0]].Add(data);
                }
                else
                {
                    dicShopGroupById.Add(parse[0], new List<IShopItemData> { data });
                }
            }
        }
        foreach (var pack in dicShopGroupById.Values)
        {
            if(pack.Count <= 0)
            {
                continue;
            }
            // The prefab is chosen from the group's first entry; a null prefab skips the whole
            // group.
            var goItem = getItemPrefab.Invoke(pack[0]);
            if (goItem == null)
            {
                continue;
            }
            var item = Instantiate(goItem, container);
            shopItems.Add(item);
            var chestItem = item as ShopChestItem;
            // The group must be copied into the card before SetData, which returns early on an
            // empty list.
            List<IShopItemData> shopItemDatas = (item as ShopChestItem).shopItemDatas;
            shopItemDatas.Clear();
            shopItemDatas.AddRange(pack);
            item.SetData(pack[0], getLocalItemPrice, isItemPurchased);
            item.onSelect = onItemSelect;
            i++;
            // Icons load one card at a time, so the next card is created only after this icon
            // finishes.
            await chestItem.SetIcon();
        }
        // Layout waits until the section is active in the hierarchy. After the rebuild, main takes
        // the container's width and keeps its own height.
        await UniTask.WaitUntil(() => this.gameObject.activeInHierarchy);
        LayoutRebuilder.ForceRebuildLayoutImmediate(container);
        var size = main.sizeDelta;
        size.x = container.sizeDelta.x;
        main.sizeDelta = size;
        IsInitComplete = true;
    }
}
