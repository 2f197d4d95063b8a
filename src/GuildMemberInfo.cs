/*
 * Defines guild member list shapes. GuildMemberInfo pairs a user with kick permission and a trophy
 * check, while GuildMemberModelData carries a role and trophy count and reuses
 * SearchedUserExtraData for user details.
 */
using LevelEditor.Core;
using UnityEngine;

public class GuildMemberInfo
{
    public bool can_kick;
    public MemberUserInfo user;
    /// <summary>
    /// Starts as an empty MemberTrophiesInfo, so a fresh instance can be read without a null check.
    /// </summary>
    public MemberTrophiesInfo trophies_check = new MemberTrophiesInfo();
}

public class MemberTrophiesInfo
{
    public int day_check;
    public int amount;
}

public class MemberUserInfo
{
    public int id;
    public string name;
    public string address;
    public string mirai_id;
    public string guest_id;
    public bool is_banned;
    public MemberUserInfoExtraData extra_data;
    public int gold;
    public int energy;
}

public class MemberUserInfoExtraData
{
    public string avatar_code;
}

public class GuildMemberModelData
{
    public int id;
    public string role;
    public int user_id;
    public int trophy;
    public GuildMemberUserModelData user;
    public bool is_banned;
}

public class GuildMemberUserModelData
{
    public int id;
    public string name;

    public SearchedUserExtraData extraData;
}
