/// <summary>
/// Holds a user's guild summary: ids, display fields, role and member counts.
/// </summary>
public class UserProfileMyGuildData
{
    public GameServerGuildInfo gameServerGuildInfo;
    public string guildId;
    public string guildAvatar;
    public string guildName;
    public SdkGuildHelper.GuildRole guildRole;
    public int currentUserCount;
    public int maxUserCount;
}
