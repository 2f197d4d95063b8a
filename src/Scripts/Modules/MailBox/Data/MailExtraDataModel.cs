/// <summary>
/// Mail extra data: title, a from string, a MailItemData list and an integer trophy.
/// </summary>
public class MailExtraDataModel
{
    public string title;

    public string from;

    public System.Collections.Generic.List<MailItemData> items;

    public int trophy;
}
