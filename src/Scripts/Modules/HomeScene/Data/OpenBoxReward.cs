/// <summary>
/// Serializable reward entry holding an item id, amount and rarity.
/// </summary>
[System.Serializable]
public class OpenBoxReward
{
    public int id;
    public int amount;
    public int rarity;
}
