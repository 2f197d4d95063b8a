/// <summary>
/// Data for one guild join request, passed to each request row.
/// </summary>
public class JoinRequestModel
{
    public int userId;
    public string mirai_id;
    public string memberAvatarPath;
    public string memberName;
    public long join_date;
}
