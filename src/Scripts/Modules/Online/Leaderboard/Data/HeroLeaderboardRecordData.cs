/// <summary>
/// Adds owner_id and level to the shared leaderboard row.
/// </summary>
public class HeroLeaderboardRecordData : BaseLeaderboardData
{
    public int owner_id;
    public int level;
}
