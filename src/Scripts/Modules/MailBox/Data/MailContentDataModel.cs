/// <summary>
/// Mail body: title, text and the attached MailItemData entries.
/// </summary>
public class MailContentDataModel
{
    public string text;

    public System.Collections.Generic.List<MailItemData> items;

    public string title;
}
