/*
 * Holds one personal world-boss leaderboard row: its display values, the viewing user's rank (used
 * to highlight that user's own row), and a flag for blank placeholder rows.
 */
using System.Collections.Generic;

public class WorldBossPersonalLeadboardDataModel
{
    public WorldBossPersonalLeadboardViewModel model;
    public int currentUserRank;
    public bool isEmptyModel;
}

public class WorldBossPersonalLeadboardViewModel
{
    public int rank;
    public string userAvatarUrl;
    public string userName;
    public string guildAvatarUrl;
    public string guildName;
    public int bossDamage;
    public int rewardedTrophies;
    public IEnumerable<RankingRewardItemModel> rankingRewards;
}
