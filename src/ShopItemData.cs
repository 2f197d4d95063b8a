/*
 * Serializable data models for shop sections and shop entries. SectionData holds section metadata,
 * with an optional order. ShopItemData is one entry: the shop cards split its Id on underscores
 * for grouping and rarity lookup, and read its parallel item lists by index. The two purchase
 * counts lack [field: SerializeField], so Unity's serializer does not store them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SectionData : ISectionData
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Category { get; set; }
    /// <summary>
    /// Nullable, so a section can have no order value.
    /// </summary>
    public int? Order { get; set; }
    public string LayoutCode { get; set; }
    public string TemplateCode { get; set; }
    public bool ListInShop { get; set; }
}

[Serializable]
public class ShopItemData : IShopItemData
{
    /// <summary>
    /// The cards split this on underscores; the first segment is the group and rarity key.
    /// </summary>
    [field: SerializeField] public string Id { get; set; }
    [field: SerializeField] public string Pack { get; set; }
    [field: SerializeField] public List<string> HeroIds { get; set; }
    /// <summary>
    /// Chest opening reads index 0 of ItemIds together with index 0 of ItemAmount.
    /// </summary>
    [field: SerializeField] public List<string> ItemIds { get; set; }
    [field: SerializeField] public List<string> BonusItem { get; set; }
    [field: SerializeField] public List<int> BonusItemAmount { get; set; }
    [field: SerializeField] public List<int> ItemAmount { get; set; }
    [field: SerializeField] public List<int> ItemAmountDisplay { get; set; }
    [field: SerializeField] public List<string> EquipmentIds { get; set; }
    [field: SerializeField] public List<int> EquipmentsAmount { get; set; }
    [field: SerializeField] public List<int> EquipmentRarity { get; set; }
    [field: SerializeField] public int SectionId { get; set; }
    [field: SerializeField] public string Name { get; set; }
    /// <summary>
    /// A float; the chest buttons show it cast to int, and the gem card shows freeText when it
    /// equals 0.
    /// </summary>
    [field: SerializeField] public float Price { get; set; }
    [field: SerializeField] public string PlayStoreProductCode { get; set; }
    [field: SerializeField] public string AppStoreProductCode { get; set; }
    [field: SerializeField] public bool HasSaleOffPrice { get; set; }
    [field: SerializeField] public int SaleOffPrice { get; set; }
    [field: SerializeField] public bool UseGameItem { get; set; }
    [field: SerializeField] public int ItemTypePrice { get; set; }
    [field: SerializeField] public bool UseAd { get; set; }
    [field: SerializeField] public string AdItemName { get; set; }
    /// <summary>
    /// Values above 0 enable the daily counter in the gem card, compared against
    /// TodayPurchasedCount.
    /// </summary>
    [field: SerializeField] public int Limit { get; set; }
    [field: SerializeField] public string LimitType { get; set; }
    [field: SerializeField] public string IconPath { get; set; }
    [field: SerializeField] public string VfxBackPath { get; set; }
    [field: SerializeField] public string VfxFrontPath { get; set; }
    [field: SerializeField] public long? TimeEnd { get; set; }
    [field: SerializeField] public string ItemLayout { get; set; }
    [field: SerializeField] public long RefreshAt { get; set; }
    [field: SerializeField] public bool IsSoldOut { get; set; }
    public int TodayPurchasedCount { get; set; }
    public int AllPurchaseCount { get; set; }

    /// <summary>
    /// Returns PlayStoreProductCode in every case; AppStoreProductCode is not read here.
    /// </summary>
    public string GetStoreIapProduct()
    {
        return PlayStoreProductCode;
    }
}
