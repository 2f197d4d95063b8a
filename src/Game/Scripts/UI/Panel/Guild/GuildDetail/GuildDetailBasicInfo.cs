/*
 * Plain data holders for the guild detail view: one carries the guild's name, level, membership
 * counts, experience and rank, and the other describes the founder's social account and builds a
 * profile link from its id.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildDetailBasicInfoData
{
    public string guildName;
    public string guildMaster;
    public string guildAddress;
    public int guildLevel;
    public string guildAvatar;
    public int guildMemberCurrent;
    public int guildMemberMax;
    public int guildCurrentExp;
    /// <summary>
    /// Nullable, so the maximum experience can be absent while the current experience always holds
    /// a number.
    /// </summary>
    public int? guildMaxExp;
    public int guildRank;
}

public class ExtendedGuildDetailBasicInfoData : GuildDetailBasicInfoData
{
    
}

public class GuildFounderSocialViewData
{
    public string id;
    public string socialId;
    public bool isOrganizer;
    public bool hasVerifiedTick;
    public string socialType;
    public string socialAvatarUrl;
    public string socialNickName;
    public string socialAccountName;
    public string GetUrlToSocial()
    {
        return "https://twitter.com/intent/user?user_id=" + socialId;
    }
}
