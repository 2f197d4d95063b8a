/*
 * Shapes a guild boss leaderboard response. It holds ranked guild records with damage and a
 * representative user, reward tiers keyed by a from/to rank range, and the boss config including
 * kill rewards. GuildBossRewardItem is shared by tier rewards and kill_boss_items.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class GuildBossLeaderboardData
{
    public List<GuildBossLeaderboardRecord> leaderboard;
    
    public List<GuildBossRewardData> reward_config;
    
    public GuildBossConfig boss_config;
}
public class GuildBossLeaderboardRecord
{
    public string guild_id;
    
    public int total_damage;
    
    public int rank;
    
    public GuildBossRankUser user;
}

public class GuildBossRankUser
{
    public int id;
    
    public string name;
    
    public GuildBossRankUserExtraData extra_data;
}

public class GuildBossRankUserExtraData
{   
    public string avatar_code;
}
public class GuildBossRewardData
{
    public string id;

    public GuildBossRewardRankConfig rank;

    public int trophies;

    public string bossID;

    public List<GuildBossRewardItem> rewards;
}
/// <summary>
/// from and to bound the rank range that a GuildBossRewardData tier applies to.
/// </summary>
public class GuildBossRewardRankConfig
{
    public int from;
    public int to;
}

public class GuildBossRewardItem
{
    public string id;

    public int value;

    public int rarity;
}

public class GuildBossConfig
{
    public string id;

    public string boss_name;

    public string boss_id;

    public int hp;

    public int atk;

    public int unlock_level_guild;

    /// <summary>
    /// The double underscore is part of the field name, so renaming the field changes the key it
    /// binds to.
    /// </summary>
    public int reset_time__day;

    public string boss_banner;

    public int dungeon_id;

    public int limit_per_day;

    public List<GuildBossRewardItem> kill_boss_items;

    /// <summary>
    /// Equipment rewards are plain int ids, while kill_boss_items carry an id, a value and a
    /// rarity.
    /// </summary>
    public List<int> kill_boss_equipments;

    public int kill_boss_trophies;
}
