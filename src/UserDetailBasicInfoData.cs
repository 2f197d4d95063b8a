/// <summary>
/// Holds basic profile fields for a user and their guild membership.
/// </summary>
public class UserDetailBasicInfoData
{
    public string userAvatarUrl;
    public string userName;
    public string guildName;
    public long joinTime;
    public bool isInGuild;
}
