/*
 * Holds one world-boss guild leaderboard row: the guild's stats, the viewer's guild rank used for
 * highlighting, and a flag that renders the row invisible.
 */
using UnityEngine;
public class WorldBossGuildLeadboardDataModel
{
    public WorldBossGuildLeadboardViewModel model;
    public int currentGuildRank;
    public bool isEmptyModel;
}

public class WorldBossGuildLeadboardViewModel
{
    public string guildId;
    public int rank;
    public string guildName;
    public string guildMasterName;
    public string guildAvatarUrl;
    public int level;
    public int bossDamage;
    public int trophiesRewarded;
}
