/*
 * Base contract for a shop section: SetData hands it an id, title, layout, items and callbacks for
 * price text, purchase state and item prefab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AShopSection : MonoBehaviour
{
    public int SectionId { get; protected set; }
    public bool IsInitComplete { get; set; }
    public Action<AShopItem, IShopItemData> onItemSelect;
    public Action<IDictionary<string, string>> onMiraiShopCallback;
    
    public abstract void SetData(int id, string sectionName, LayoutType layoutType, IEnumerable<IShopItemData> data, Func<IShopItemData, string> getLocalItemPrice, Predicate<IShopItemData> isItemPurchased, Func<IShopItemData, AShopItem> getItemPrefab);
}
