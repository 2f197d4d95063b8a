/// <summary>
/// Adds max_campaign_dungeon_id and max_floor_highest to the shared leaderboard row.
/// </summary>
public class CampaignLeaderboardRecordData : BaseLeaderboardData
{
    public int max_campaign_dungeon_id;
    public int max_floor_highest;
}
