/// <summary>
/// Serializable reward entry keyed by a string id, with an integer value and rarity.
/// </summary>
[System.Serializable]
public class ItemRewardDataModel
{
    public string id;
    public int value;
    public int rarity;
}
