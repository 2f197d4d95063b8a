/*
 * World boss guild ranking list plus a separate guildRank entry.
 */
using System.Collections.Generic;

public class WorldBossGuildLeaderboardModel
{
    public List<WorldBossGuildLeaderboardRankData> ranks;
    public WorldBossGuildLeaderboardRankData guildRank;
}
