/*
 * Data classes for a personal world boss leaderboard: a list of rank entries plus the requesting
 * user's own entry, each linking user, guild and reward records. Two of them add helpers: one
 * turns a reward's semicolon-separated strings into reward item models, and one picks a display
 * name and avatar code with fallbacks.
 */
using System;
using System.Collections.Generic;

public class WorldBossPersonalLeaderboardModel
{
    public List<WorldBossPersonalLeaderboardRankData> ranks;

    public WorldBossPersonalLeaderboardRankData userRank;
}
public class WorldBossPersonalLeaderboardRankData
{
    public int id;

    public string guild_id;

    public int user_id;

    public object extra_data;

    public int total_damage;

    public int world_boss_id;

    public bool claimed;

    public int hero_id;

    public WorldBossPersonalLeaderboardUserData user;

    public WorldBossPersonalLeaderboardGuildData guild;

    public int rank;

    public WorldBossPersonalLeaderboardReward reward;

    /// <summary>
    /// Runs lazily as an iterator, so any parsing exception appears while the result is enumerated,
    /// not when GetRewards is called.
    /// </summary>
    public IEnumerable<RankingRewardItemModel> GetRewards()
    {
        // A missing reward yields an empty sequence rather than null.
        if (reward == null)
        {
            yield break;
        }

        char[] separator = ";".ToCharArray();
        string[] items = reward.item_ids.Split(separator);
        string[] values = reward.item_values.Split(separator);
        string[] rarities = reward.item_rarities.Split(separator);
        // The three lists are matched by index: item_ids "a;b", item_values "3;5" and
        // item_rarities "1;2" give (a, 3, 1) and (b, 5, 2). Values or rarities with fewer entries
        // than items throw IndexOutOfRangeException, and a non-numeric or empty part throws
        // FormatException.
        for (int i = 0; i < items.Length; i++)
        {
            yield return new RankingRewardItemModel
            {
                itemId = items[i],
                itemCount = Convert.ToInt32(values[i]),
                rarity = Convert.ToInt32(rarities[i])
            };
        }
    }
}
public class WorldBossPersonalLeaderboardUserData
{
    public string name;

    public int id;

    public WorldBossPersonalLeaderboardUserExtraData extra_data;

    /// <summary>
    /// Falls back from name to extra_data.nickname to "User {id}", so with both names empty and id
    /// 42 it returns "User 42".
    /// </summary>
    public string GetName()
    {
        if (string.IsNullOrEmpty(name))
        {
            if (extra_data != null && !string.IsNullOrEmpty(extra_data.nickname))
            {
                return extra_data.nickname;
            }
            return string.Format("User {0}", id);
        }
        return name;
    }

    /// <summary>
    /// Returns an empty string rather than null when there is no avatar code.
    /// </summary>
    public string GetAvatarUrl()
    {
        if (extra_data != null && !string.IsNullOrEmpty(extra_data.avatar_code))
        {
            return extra_data.avatar_code;
        }
        return "";
    }
}
public class WorldBossPersonalLeaderboardUserExtraData
{
    public string nickname;

    public string avatar_code;

    public string leaderboard_intro;
}
public class WorldBossPersonalLeaderboardGuildData
{
    public string id;

    public string name;

    public int level;

    public int rank;

    public WorldBossPersonalLeaderboardGuildExtraData extra_data;
}
public class WorldBossPersonalLeaderboardGuildExtraData
{
    public string description;

    public string guild_symbol;
}
public class WorldBossPersonalLeaderboardReward
{
    public int id;

    public string rank;

    public string item_ids;

    public string item_values;

    public string item_rarities;

    public string equiment_rarities;

    public string equipment_ids;

    public string equipment_values;

    public int trophies;

    public int boss_order;
}
