/*
 * Holds the data for one member row. memberKickInfo is a pending task that the row awaits only
 * when isGuildMaster is true.
 */
using System.Threading.Tasks;

public class GuildMemberModel
{
    public int userId;
    public string memberAvatarPath;
    public string memberName;
    public SdkGuildHelper.GuildRole memberRole;

    public bool isBanned;
    public bool isSellingSlot;
    public int memberTrophies;
    public bool isGuildMaster;
    public SdkGuildHelper.MemberOnlineStatus memberStatus;
    public Task<GuildMemberInfo> memberKickInfo;
}
