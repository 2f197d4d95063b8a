/*
 * Plain data for a leaderboard row and its rewards; reward item ids are strings that callers
 * convert before looking up content.
 */
using System.Collections.Generic;

public class GuildBossRankingItemModel
{
    public int userId;
    public int userRank;
    public string userAvatarUrl;
    public string userName;
    public int bossDamageCaused;
    public int trophies;
    public IEnumerable<RankingRewardItemModel> rankingReward;
}

public class RankingRewardItemModel
{
    public string itemId;
    public int itemCount;
    public int rarity;
}
