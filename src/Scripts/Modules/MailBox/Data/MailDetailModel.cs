/// <summary>
/// Extends MailDataModel with the full MailContentModel in the mail field.
/// </summary>
public class MailDetailModel : MailDataModel
{
    public MailContentModel mail;
}
