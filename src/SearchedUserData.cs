/*
 * Holds a user search result with a display-name helper; SearchedUserExtraData also carries the
 * user's guild id and guild name.
 */
using LevelEditor.Core;
using UnityEngine;

public class SearchedUserData
{
    public int id;
    public string name;
    public string mirai_id;
    public SearchedUserExtraData extra_data;

    /// <summary>
    /// Prefers extra_data.nickname, then name, then "User {id}". For example, nickname "Ace" wins
    /// over name "ace01".
    /// </summary>
    public string GetDisplayName()
    {
        if (extra_data != null && string.IsNullOrEmpty(extra_data.nickname) == false)
        {
            return extra_data.nickname;
        }
        if (string.IsNullOrEmpty(name) == false)
        {
            return name;
        }

        return $"User {id}";
    }
}

public class SearchedUserExtraData
{
    public string nickname;
    public string avatar_code;
    public string guild_id;
    public string guild_name;
}
