/*
 * Holds leaderboard data for a rank-up event, read and written with Newtonsoft JSON and marked
 * serializable for Unity. LeaderboardModel pairs a list of Rank entries with a list of
 * RankingReward entries. Each Rank nests its user and guild data, and derives a display name and
 * avatar code from the user's extra data.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class LeaderboardModel
{
    public List<Rank> leaderboard = new List<Rank>();

    public List<RankingReward> rewards = new List<RankingReward>();
}

[System.Serializable]
public class Rank
{
    public int id;
    public int group;
    public string event_id;
    public int user_id;
    public long time;
    public int rank;
    public bool claimed;

    public ExtraData extra_data;
    public class ExtraData
    {
        public string hero_id;
        public bool finished;
        public MonsterDefeatExtraData monster_defeated;

    }
    
    public User user;
    public class User
    {
        public int id;
        public ExtraData extra_data;
        public class ExtraData
        {
            public string avatar_code;
            public string nickname;
        }
    }

    public Guild guild;
    public class Guild
    {
        public string id;
        public int rank;
        public string name;
        public int level;
        public string avatar;
    }
    
    /// <summary>
    /// JsonIgnore keeps this derived value out of the JSON, so it is computed on each read and
    /// never stored.
    /// </summary>
    [JsonIgnore]
    public string Name
    {
        get
        {
            return GetName();
        }
    }

    [JsonIgnore]
    public string avatar_code
    {
        get
        {
            // Either missing level yields null instead of throwing, so callers must handle a null
            // avatar code.
            if (user == null || user.extra_data == null)
            {
                return null;
            }
            return user.extra_data.avatar_code;
        }
    }

    string GetName()
    {
        // The id-based name is the fallback: id 42 with a null or empty nickname gives "User 42",
        // while a non-empty nickname replaces it.
        string r = "User " + id.ToString();
        if (user != null && user.extra_data != null && !string.IsNullOrEmpty(user.extra_data.nickname))
        {
            r = user.extra_data.nickname;
        }
        return r;
    }


}

[System.Serializable]
public class RankingReward
{
    public int Rank;
    public string EventID;
    public List<int> ItemIDs;
    public List<int> ItemValues;
    public List<int> ItemRarities;
    public string EquipmentIDs;
    public int EquipmentValues;
    public int EquipmentRarities;
    public int GuildTrophies;
}
