/// <summary>
/// Wraps a MailContentDataModel together with a long created_time.
/// </summary>
public class MailContentModel
{
    public MailContentDataModel data;

    public long created_time;
}
