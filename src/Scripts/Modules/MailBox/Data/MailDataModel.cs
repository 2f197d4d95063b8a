/// <summary>
/// Mail summary: id, claimed and seen flags, extra data and created_time.
/// </summary>
public class MailDataModel
{
    public int id;

    public bool claimed;

    public bool seen;

    public MailExtraDataModel extra_data;
    
    public long created_time;
}
