/*
 * Holds guild metadata and join request data. GuildUserJoinRequestData builds a display name and
 * an avatar from its own fields with fallbacks, so UI code always gets a non-null string.
 */
using System.Collections.Generic;
using LevelEditor.Core;
using UnityEngine;

public class GuildInfoMetadata
{
    public string description;
    public string avatar;
    public int rank;
    public int level;
    public double trophies;
}

public class GuildUpdateInfoMetadata
{
    public double slotPrice;
    public string name;
    public double rewardShareForMember;
    public double guildOwnerShare;
    public double txGuildOwnerShare;
}

public class GuildJoinRequestData
{
    public int total;
    public List<GuildUserJoinRequestData> users;
}

public class GuildUserJoinRequestData
{
    public int id;
    public GuildUserJoinRequestExtraData extra_data;
    public string mirai_id;
    public string name;
    public long join_date;

    /// <summary>
    /// Falls back in order from name to extra_data.nickname to "User {id}". For example, an empty
    /// name, no extra data and id 42 give "User 42". SearchedUserData.GetDisplayName checks
    /// nickname before name instead.
    /// </summary>
    public string GetJoinRequestName()
    {
        if (string.IsNullOrEmpty(name) == true)
        {
            if (extra_data == null || string.IsNullOrEmpty(extra_data.nickname) == true)
            {
                return $"User {id}";
            }

            return extra_data.nickname;
        }

        return name;
    }

    /// <summary>
    /// Returns an empty string, never null, when extra_data or its avatar code is missing.
    /// </summary>
    public string GetJoinRequestAvatar()
    {
        if (extra_data == null || string.IsNullOrEmpty(extra_data.avatar_code) == true)
        {
            return "";
        }

        return extra_data.avatar_code;
    }
}

public class GuildUserJoinRequestExtraData
{
    public string nickname;
    public string avatar_code;
    public string leaderboard_intro;
}
