/*
 * A shop section that titles itself, lays its items out in a grid or a horizontal row, and resizes
 * its rect to fit them. SetData picks the layout, and ApplyShopItems fills tiles from a pool that
 * only grows, creating new tiles only when the pool runs short and hiding leftovers. ApplySize
 * then sets the width from that pool. ApplyShopItems finishes asynchronously: it waits until the
 * section is active in the hierarchy, rebuilds the layout and only then sets IsInitComplete. A
 * bonus button opens the Mirai shop through SdkGuildHelper.
 */
using Core.Optional;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using I2.Loc;
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Mirai.Codebase.Module;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopSection : AShopSection
{
    [SerializeField] private TMP_Text textSection;
    [SerializeField] private GridLayoutGroup gridLayoutGroup;
    [SerializeField] private HorizontalLayoutGroup horizontalLayoutGroup;
    [SerializeField] private RectTransform sectionRectTransform;
    [SerializeField] private int gridRowNum = 2;
    [SerializeField] private int minItemCount = 3;
    [SerializeField] private bool showMiraiBonusObject;
    [SerializeField] private Button buttonBonus;

    /// <summary>
    /// Pool of tiles reused across SetData calls; entries keep the order in which tiles are
    /// assigned, and hidden tiles stay in the list.
    /// </summary>
    private List<AShopItem> shopItems = new List<AShopItem>();
    private Transform itemHolder;

    private void Start()
    {
        buttonBonus.onClick.AddListener(OnGoToMiraiBonus);
    }

    private void OnDestroy()
    {
        buttonBonus.onClick.RemoveListener(OnGoToMiraiBonus);
    }

    /// <summary>
    /// Fetches the player's info to get mirai_id and then opens the shop with it. An exception from
    /// either step goes to ShowException instead of escaping this async void.
    /// </summary>
    private async void OnGoToMiraiBonus()
    {
        try
        {
            var result = await SdkGuildHelper.OpenMiraiShop((await APIManager.Data.VmMyInfo.FetchMyInfo()).mirai_id);
            onMiraiShopCallback?.Invoke(result);
        }
        catch (Exception ex)
        {
            this.ShowException(ex);
        }
    }

    public override void SetData(int sectionId, string sectionName, LayoutType layoutType,
        IEnumerable<IShopItemData> data,
        Func<IShopItemData, string> getLocalItemPrice, Predicate<IShopItemData> isItemPurchased,
        Func<IShopItemData, AShopItem> getItemPrefab)
    {
        // Reset here and set back to true only at the end of ApplyShopItems.
        IsInitComplete = false;
        SectionId = sectionId;
        textSection.text = sectionName;

        // Reads the MyInfo already held, not a fresh fetch. The button shows only when
        // showMiraiBonusObject is set, a mirai_id is present and the environment is not AlphaTest.
        var isMiraiValid = !string.IsNullOrEmpty(APIManager.Data.VmMyInfo.MyInfo.mirai_id)
                           && APIManager.Config.Environment != VersionEnvironment.Env.AlphaTest;
        buttonBonus.gameObject.SetActive(showMiraiBonusObject && isMiraiValid);

        // A layout type other than grid or horizontal leaves both groups as they were.
        switch (layoutType)
        {
            case LayoutType.grid:
                gridLayoutGroup.gameObject.SetActive(true);
                horizontalLayoutGroup.gameObject.SetActive(false);
                break;

            case LayoutType.horizontal:
                gridLayoutGroup.gameObject.SetActive(false);
                horizontalLayoutGroup.gameObject.SetActive(true);
                break;
        }
        
        // ApplyShopItems runs synchronously up to its first await, so the pool is already filled
        // when ApplySize measures it.
        ApplyShopItems(data, layoutType, getLocalItemPrice, isItemPurchased, getItemPrefab);
        ApplySize(shopItems, layoutType);
    }

    /// <summary>
    /// Only the width is computed; the height keeps the current sizeDelta.y.
    /// </summary>
    private void ApplySize(IEnumerable<AShopItem> shopItems, LayoutType layoutType)
    {
        var initSize = sectionRectTransform.sizeDelta;
        var itemWidth = 0f;
        var itemHeight = 0f;

        switch (layoutType)
        {
            case LayoutType.grid:
                gridLayoutGroup.gameObject.SetActive(true);
                horizontalLayoutGroup.gameObject.SetActive(false);

                // Grid width counts columns: the tile count divided by gridRowNum, rounded up,
                // with minItemCount as the minimum. With 7 tiles and 2 rows that gives 4 columns,
                // and with a cell of 200 and spacing of 10 that is 840 plus the left and right
                // padding. Two tiles still give 3 columns.
                itemWidth = Mathf.CeilToInt((float) shopItems.Count() / gridRowNum);
                itemWidth = Mathf.Clamp(itemWidth, minItemCount, int.MaxValue);
                itemWidth *= gridLayoutGroup.cellSize.x + gridLayoutGroup.spacing.x;
                itemWidth += gridLayoutGroup.padding.left + gridLayoutGroup.padding.right;
                itemHeight = initSize.y;
                break;

            case LayoutType.horizontal:
                gridLayoutGroup.gameObject.SetActive(false);
                horizontalLayoutGroup.gameObject.SetActive(true);

                // Adds each tile's GetSize width plus one spacing per tile.
                foreach (var item in shopItems)
                {
                    var itemSize = item.GetSize();
                    itemWidth += itemSize.x + horizontalLayoutGroup.spacing;
                }

                itemWidth += horizontalLayoutGroup.padding.left + horizontalLayoutGroup.padding.right;
                itemHeight = initSize.y;
                break;
        }

        sectionRectTransform.sizeDelta = new Vector2(itemWidth, itemHeight);
    }
    
    /// <summary>
    /// Entries whose prefab lookup returns null, or whose Pack equals "razer", are skipped and take
    /// no tile. itemIndex counts only the placed entries, so the used tiles stay contiguous at the
    /// front of the pool.
    /// </summary>
    private async void ApplyShopItems(IEnumerable<IShopItemData> data, LayoutType layoutType,
        Func<IShopItemData, string> getLocalItemPrice, Predicate<IShopItemData> isItemPurchased,
        Func<IShopItemData, AShopItem> getItemPrefab)
    {
        switch (layoutType)
        {
            case LayoutType.grid:
                itemHolder = gridLayoutGroup.transform;
                break;

            case LayoutType.horizontal:
                itemHolder = horizontalLayoutGroup.transform;
                break;
        }

        var dataList = data.ToList();
        var itemIndex = 0;

        for (var i = 0; i < dataList.Count; i++)
        {
            if (getItemPrefab(dataList[i]) == null) continue;
            if (dataList[i].Pack.Equals("razer")) continue;
            AShopItem item;
            // Reuses and reactivates the pooled tile at this position. A new tile is created from
            // the entry's prefab under the current holder only past the end of the pool.
            if (itemIndex < shopItems.Count)
            {
                item = shopItems[itemIndex];
                item.gameObject.SetActive(true);
            }
            else
            {
                item = Instantiate(getItemPrefab(dataList[i]), itemHolder);
                shopItems.Add(item);
            }

            item.SetData(dataList[i], getLocalItemPrice, isItemPurchased);
            // Each placed tile reports to the section's handler; the hidden tiles below get null
            // so they stop reporting.
            item.onSelect = onItemSelect;
            itemIndex++;
        }

        // Tiles beyond this pass's count are kept for later reuse rather than destroyed.
        for (var i = itemIndex; i < shopItems.Count; i++)
        {
            shopItems[i].gameObject.SetActive(false);
            shopItems[i].onSelect = null;
        }

        // The layout rebuild needs the section to be active, so this can wait across frames.
        // IsInitComplete stays false until it finishes.
        await UniTask.WaitUntil(() => gameObject.activeInHierarchy);
        LayoutRebuilder.ForceRebuildLayoutImmediate(sectionRectTransform);
        var size = sectionRectTransform.sizeDelta;
        size.x = sectionRectTransform.sizeDelta.x;
        sectionRectTransform.sizeDelta = size;
        IsInitComplete = true;
    }

    private async UniTask ProcessOpenBonus()
    {
        await SdkGuildHelper.CallMiraiShowGemBonus();
    }
}
