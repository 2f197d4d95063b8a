/// <summary>
/// Data holder pairing one mail entry with a selected index.
/// </summary>
public class MailBoxItemData
{
    public int selectedIndex;
    public MailData mailData;

    public MailBoxItemData()
    {
    }
}
