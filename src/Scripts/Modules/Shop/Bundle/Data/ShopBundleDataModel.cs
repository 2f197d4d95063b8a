/*
 * Shop bundle record that Newtonsoft fills through JsonProperty keys on private fields and that is
 * exposed as IShopItemData through read-only properties. Contents come as separate id, amount and
 * rarity lists for heroes, items, equipment and bonus items. Pricing covers store product codes, a
 * sale price, a game-item price and ad payment. Purchase counts come from nested PurchaseCountData
 * objects. Only SectionId and ItemLayout can be changed after loading.
 */
using System;
using System.Collections.Generic;
using LevelEditor.Core;
using Newtonsoft.Json;

[Serializable]
public class ShopBundleDataModel : IShopItemData
{
    /// <summary>
    /// JsonProperty lets Newtonsoft set these private fields by key. A key missing from the payload
    /// leaves the initialiser value: null, 0 or false.
    /// </summary>
    [JsonProperty("id")] private string id = default;

    [JsonProperty("pack")] private string pack = default;

    /// <summary> Contain array of hero id. </summary>
    [JsonProperty("heroIds")] private List<string> heroIds = default;

    /// <summary> Contain item id array. </summary>
    [JsonProperty("itemIds")] private List<string> itemIds = default;

    /// <summary> Contains item amount array. </summary>
    [JsonProperty("itemAmount")] private List<int> itemAmount = default;

    /// <summary> Total items amount corresponding to their order in the ItemIds array. </summary>
    [JsonProperty("itemAmountDisplay")] private List<int> itemAmountDisplay = default;

    [JsonProperty("equipmentIds")] private List<string> equipmentIds = default;

    [JsonProperty("equipmentsAmount")] private List<int> equipmentsAmount = default;

    [JsonProperty("equipmentRarity")] private List<int> equipmentRarity = default;

    [JsonProperty("sectionId")] private int sectionId = default;

    [JsonProperty("name")] private string name = default;
    [JsonProperty("price")] private float price = default; // onetime fee payment on the appropriate store.

    [JsonProperty("playStoreProductCode")] private string playStoreProductCode = default;

    [JsonProperty("appStoreProductCode")] private string appStoreProductCode = default;

    [JsonProperty("hasSaleOffPrice")] private bool hasSaleOffPrice = default;

    [JsonProperty("saleOffPrice")] private int saleOffPrice = default;

    [JsonProperty("useGameItem")] private bool useGameItem = default;

    [JsonProperty("itemTypePrice")] private int itemTypePrice = default;

    [JsonProperty("useAd")] private bool useAd = default;

    [JsonProperty("adItemName")] private string adItemName = default;

    [JsonProperty("limit")] private int limit = default;

    [JsonProperty("limitType")] private string limitType = default;

    [JsonProperty("iconPath")] private string iconPath = default;

    [JsonProperty("vfxBackPath")] private string vfxBackPath = default;

    [JsonProperty("vfxFrontPath")] private string vfxFrontPath = default;

    [JsonProperty("timeEnd")] private long timeEnd = default;

    [JsonProperty("bonusItem")] private List<string> bonusItem = default;

    [JsonProperty("bonusItemAmount")] private List<int> bonusItemAmount = default;


    [JsonProperty("itemLayout")] private string itemLayout = default;

    /// <summary>
    /// Either may be null when its key is missing or null in the payload; the count properties
    /// below turn that into 0.
    /// </summary>
    [JsonProperty("today")] private PurchaseCountData today = default;
    [JsonProperty("all_time")] private PurchaseCountData allTime = default;

    [JsonProperty("refresh_at")] private long refresh_at = default;
    [JsonProperty("sold_out")] private bool sold_out = default;

    public string Id => id;

    public string Pack => pack;

    /// <summary>
    /// These return the lists the fields hold, not copies, so a caller that adds to or clears one
    /// changes this model.
    /// </summary>
    public List<string> HeroIds => heroIds;

    public List<string> ItemIds => itemIds;

    public List<string> BonusItem => bonusItem;

    public List<int> BonusItemAmount => bonusItemAmount;

    public List<int> ItemAmount => itemAmount;

    public List<int> ItemAmountDisplay => itemAmountDisplay;

    public List<string> EquipmentIds => equipmentIds;

    public List<int> EquipmentsAmount => equipmentsAmount;

    public List<int> EquipmentRarity => equipmentRarity;

    /// <summary>
    /// Settable, unlike most properties here. A value assigned after loading replaces what the JSON
    /// key supplied, in the same field.
    /// </summary>
    public int SectionId
    {
        get => sectionId;
        set => sectionId = value;
    }

    public string Name => name;

    public float Price => price;

    public string PlayStoreProductCode => playStoreProductCode;

    public string AppStoreProductCode => appStoreProductCode;

    public bool HasSaleOffPrice => hasSaleOffPrice;

    public int SaleOffPrice => saleOffPrice;

    public bool UseGameItem => useGameItem;

    public int ItemTypePrice => itemTypePrice;

    public bool UseAd => useAd;

    public string AdItemName => adItemName;

    public int Limit => limit;

    public string LimitType => limitType;

    public string IconPath => iconPath;
    public string VfxBackPath => vfxBackPath;
    public string VfxFrontPath => vfxFrontPath;
    /// <summary>
    /// Never null despite the nullable type: the long field converts implicitly, so a missing
    /// timeEnd key gives 0, not null.
    /// </summary>
    public long? TimeEnd => timeEnd;

    /// <summary>
    /// Settable like SectionId; the setter writes the same field that the "itemLayout" key fills.
    /// </summary>
    public string ItemLayout
    {
        get => itemLayout;
        set => itemLayout = value;
    }

    public long RefreshAt => refresh_at;

    public bool IsSoldOut => sold_out;
    /// <summary>
    /// The ?. and ?? pair yields 0 when today is null. For example, a bundle without a "today" key
    /// reports TodayPurchasedCount 0.
    /// </summary>
    public int TodayPurchasedCount => today?.PurchaseCount ?? 0;

    public int AllPurchaseCount => allTime?.PurchaseCount ?? 0;

    public string GetStoreIapProduct()
    {
        // Returns PlayStoreProductCode only; AppStoreProductCode is not read by this method.
        return PlayStoreProductCode;
    }
}
