/*
 * Serializable data for one monster-defeat leaderboard row: identity, rank, kill record, reward
 * tier and the flattened reward list.
 */
using System.Collections.Generic;

[System.Serializable]
public class MonsterDefeatRankingModel
{
    public bool isOwner;
    public int rank;
    public string nickName;
    public string avatarCode;
    public int userId;
    public MonsterDefeatExtraData killedData;
    public MonsterItemRewardData rewardData;
    public int guildTrophy;
    public List<ItemRewardData> listReward;
}
