/*
 * Campaign leaderboard page: ranked records plus a separate userRank record.
 */
using System.Collections.Generic;

public class CampaignLeaderboardData
{
    public List<CampaignLeaderboardRecordData> listRanks;
    public CampaignLeaderboardRecordData userRank;
}
