/*
 * Serializable base types for special shops. BaseSpecialShopData holds an event id and long
 * start/end and show times. BaseItemSpecialShopData holds one entry's ad flag, sales, limit and
 * buy count, price item and value, and reward lists that start empty rather than null.
 */
using System.Collections.Generic;

[System.Serializable]
public class BaseSpecialShopData
{
    public string EventID;
    public long DateTimeStart;
    public long DateTimeEnd;
    public long ShowTimeStart;
    public long ShowTimeEnd;
}

[System.Serializable]
public class BaseItemSpecialShopData
{
    public bool UseAds;
    public bool CanBuy;
    public int Sales;
    public int Limit;
    public int BuyCount;
    public int ItemPriceID;
    public int ItemPriceValue;
    public List<ItemRewardData> ItemRewards = new List<ItemRewardData>();
    public List<SpeicalShopEquipmentRewardData> EquipmentRewards = new List<SpeicalShopEquipmentRewardData>();
}

[System.Serializable]
public class SpeicalShopEquipmentRewardData
{
    public int EquipmentID;
    public int EquipmentValue;
    public int EquipmentRarity;
}
