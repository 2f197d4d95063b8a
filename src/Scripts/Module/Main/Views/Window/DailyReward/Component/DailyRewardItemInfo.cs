/// One day's reward of the daily login, as the daily windows show it.
public struct DailyRewardItemInfo
{
    // item first: a reward that names no type is a game item.
    public enum ItemType
    {
        item,
        hero,
        equipment,
    }

    public string id;
    public int day;
    public int count;
    public int rarity;
    public bool claimed;
    public bool canClaim;
    public ItemType itemType;
}
