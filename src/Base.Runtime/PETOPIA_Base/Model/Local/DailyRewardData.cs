/*
 * JSON shapes for daily rewards. DailyRewardData lists beginner and daily day entries with claim
 * flags, and ClaimDailyRewardData carries the rewards returned by a claim.
 */
using System.Collections.Generic;
using UnityEngine;


public class ClaimedDailyRewardData
{
    public string id;
    public int amount;
    /// <summary>
    /// Nullable so rewards without a rarity or level deserialize as null.
    /// </summary>
    public int? rarity;
    public int? level;
}

public class DailyRewardDatas
{
    public List<ClaimedDailyRewardData> rewards;
}

public class ClaimDailyRewardData {
    public int id;
    public int user_id;
    public int days;
    public int day;
    public DailyRewardDatas data;

}
[System.Serializable]
public class DailyRewardData
{
    public int today;
    /// <summary>
    /// Initialised to empty lists, so Newtonsoft leaves them empty rather than null when the JSON
    /// omits them.
    /// </summary>
    public List<DayRewardData> beginner_rewards = new List<DayRewardData>();
    public List<DayRewardData> daily_rewards = new List<DayRewardData>();
    public long now;
}

[System.Serializable]
public class DayRewardData
{
    public int day;
    public List<string> item_ids;
    public List<int> item_values;
    public List<int> item_rarities;
    public List<string> equipment_ids;
    public List<int> equipment_values;
    public List<int> equipment_rarities;
    public string hero_id;
    public bool claimed;
    public bool can_claim;

}
