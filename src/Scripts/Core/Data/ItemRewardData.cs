/// <summary>
/// Serializable reward entry: an integer item id with its value and rarity.
/// </summary>
[System.Serializable]
public class ItemRewardData
{
    public int ItemID;
    public int ItemValue;
    public int ItemRarity;
}
