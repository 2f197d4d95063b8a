/// <summary>
/// One mail attachment: a string item_id with its quantity and rarity.
/// </summary>
public class MailItemData
{
    public string item_id;

    public int quantity;

    public int rarity;
}
