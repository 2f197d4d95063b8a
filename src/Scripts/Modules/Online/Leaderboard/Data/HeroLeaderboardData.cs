/*
 * Holds listRanks and userRank, and also inherits BaseLeaderboardData's own row fields.
 */
using System.Collections.Generic;

public class HeroLeaderboardData : BaseLeaderboardData
{
    public List<HeroLeaderboardRecordData> listRanks;
    public HeroLeaderboardRecordData userRank;
}
