/*
 * Describes one guild season: its name, start and end times as DateTime, a fiat reward amount and
 * the linked leaderboard id.
 */
using System;
using UnityEngine;

[Serializable]
public class GuildSeasonDataModel
{
    public int id;
    
    public DateTime time_start;
    
    public DateTime time_end;
    
    public string description;
    
    public string name;
    
    public float reward_fiat;
    
    public string leaderboard_id;
}
