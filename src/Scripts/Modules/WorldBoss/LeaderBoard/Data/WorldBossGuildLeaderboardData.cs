/// <summary>
/// Guild entry on the world boss leaderboard. It has level, rank, and extra data with description,
/// guild_symbol and contract_address. Its owner's GetOwnerName returns name unchanged, null
/// included.
/// </summary>
public class WorldBossGuildLeaderboardData
{
    public string id;
    public string name;
    public int level;
    public int rank;
    public WorldBossGuildLeaderbaordExtraData extra_data;
    public WorldBossGuildLeaderboardOwnerData owner;
}

public class WorldBossGuildLeaderboardOwnerData
{
    public string name;

    public string GetOwnerName()
    {
        return name;
    }
}

public class WorldBossGuildLeaderbaordExtraData
{
    public string description;
    public string guild_symbol;
    public string contract_address;
}
