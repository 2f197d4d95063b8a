/// <summary>
/// Guild summary on a leaderboard: string id, name, level and rank.
/// </summary>
public class BaseLeaderboardGuildData
{
    public string id;
    public string name;
    public int level;
    public int rank;
}
