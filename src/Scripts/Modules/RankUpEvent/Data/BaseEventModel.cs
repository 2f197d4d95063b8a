/*
 * Serializable event configuration. It holds long start/end and show times, a play cost item and
 * amount, a dungeon, and a play limit with a LimitPer string. It also holds a separate free-play
 * cost, a RankingReward list, play_count and a claimed flag.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BaseEventModel
{
    public string EventType;
    public string EventID;
    public string Description;
    public long DateTimeStart;
    public long DateTimeEnd;
    public int PlayCostItem;
    public int PlayCostItemAmount;
    public int DungeonID;
    public int Limit;
    public string LimitPer;
    public string PlayCostForFreePlay;
    public int PlayCostForFreePlayAmount;

    public List<RankingReward> rewards;

    public int play_count;
    public bool claimed;

    public long ShowTimeStart;
    public long ShowTimeEnd;
}
