/// <summary>
/// One ranked guild: guild_id, max_total_damage, guild details, rank and reward.
/// </summary>
public class WorldBossGuildLeaderboardRankData
{
    public string guild_id;
    public int max_total_damage;
    public WorldBossGuildLeaderboardData guild;
    public int rank;
    public WorldBossGuildLeaderboardRewardData reward;
}
