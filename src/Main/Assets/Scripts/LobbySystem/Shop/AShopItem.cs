/*
 * Abstract base for a shop entry component: subclasses fill it through SetData with a price lookup
 * and a purchased test, and report what happens through the onSelect, onPurchaseSuccess and
 * onPurchaseError callbacks.
 */
using System;
using UnityEngine;

public abstract class AShopItem : MonoBehaviour
{
    public Action<AShopItem, IShopItemData> onSelect;
    public Action<IShopItemData, Action> onPurchaseSuccess;
    public Action onPurchaseError;
    
    public string ShopItemId { get; protected set; }
    public IShopItemData ShopItemData { get; set; }
    
    [SerializeField]
    protected string textPriceFormat = "{0} {1}";
    
    public abstract void SetData(IShopItemData shopItemData, Func<IShopItemData, string> getLocalItemPrice, Predicate<IShopItemData> isPurchased);

    public Vector2 GetSize()
    {
        // The object must sit under a RectTransform, because the as-cast gives null otherwise.
        return (transform as RectTransform).sizeDelta;
    }

    protected static void ClearHolder(Transform holder)
    {
        for (int i = holder.childCount - 1; i >= 0; i--)
            Destroy(holder.GetChild(i).gameObject);
    }
}
