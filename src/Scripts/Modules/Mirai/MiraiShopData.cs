/// <summary>
/// MiraiShopData names a shop entry, gives it an image, and holds a MiraiShopItemData id and
/// amount. MiraiListingData holds ids, a double amount and item metadata. That metadata is a name
/// plus MiraiShopAttributeData trait_type/value pairs.
/// </summary>
public class MiraiShopData
{
    public string name;

    public string image;

    public MiraiShopItemData data;
}

public class MiraiShopItemData
{
    public string item_id;
    
    public int amount;
}

public class MiraiShopAttributeData
{
    public string trait_type;
    public string value;
}

[System.Serializable]
public class MiraiListingData
{
    public string id;
    public int listingId;
    public double amount;
    public MiraiItemListingData item;
}

[System.Serializable]
public class MiraiItemListingData
{
    public MiraiListingMetaData metadata;
}

[System.Serializable]
public class MiraiListingMetaData
{
    public string name;
    public System.Collections.Generic.List<MiraiShopAttributeData> attributes;
}
