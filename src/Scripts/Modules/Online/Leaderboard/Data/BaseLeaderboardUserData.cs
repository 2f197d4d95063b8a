/*
 * Leaderboard user with a name, id, extra data and equipped items. Its getters fall back to
 * defaults when the name or extra data is missing.
 */
using System;
using System.Collections.Generic;

public class BaseLeaderboardUserData
{
    public string name;
    public int id;
    public BaseLeaderboardUserExtraData extra_data;
    public List<BaseLeaderboardEquippedData> equipped;

    public string GetUserName()
    {
        // Tries name first, then extra_data.nickname, then "User {id}". For example, an empty
        // name, null extra_data and id 42 give "User 42".
        if (String.IsNullOrEmpty(name))
        {
            if (extra_data == null || String.IsNullOrEmpty(extra_data.nickname))
            {
                return $"User {id}";
            }
            else
            {
                return extra_data.nickname;
            }
        }
        else
        {
            return name;
        }
    }

    public string GetUserAvatarUrl()
    {
        if(extra_data == null || String.IsNullOrEmpty(extra_data.avatar_code))
        {
            return "";
        }
        else
        {
            return extra_data.avatar_code;
        }
    }

    public string GetUserDescription()
    {
        // Only a null extra_data gives ""; a null leaderboard_intro is returned as null.
        if(extra_data == null)
        {
            return "";
        }
        else
        {
            return extra_data.leaderboard_intro;
        }
    }
}
