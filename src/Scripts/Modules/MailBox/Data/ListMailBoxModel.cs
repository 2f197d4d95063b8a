/// <summary>
/// Page of MailDataModel entries with offset, limit and total counts.
/// </summary>
public class ListMailBoxModel
{
    public int offset;

    public int limit;

    public int total;

    public System.Collections.Generic.List<MailDataModel> data;
}
