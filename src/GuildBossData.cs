/*
 * Groups guild boss state. It holds active boss instances, with hp, remaining time and the top
 * damage dealer in their extra data. It also holds the user's play counts per guild boss and the
 * static boss definitions with their unlock level and daily limit.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildBossData
{
    public List<GuildBossDataInfo> guild_boss;
    
    public GuildBossPlayHistory guild_boss_play_count;
    public List<BossData> boss_datas;
}

public class BossData
{
    public string id;
    public string boss_name;
    public string boss_id;
    public int unlock_level_guild;
    public string boss_banner;
    public int limit_per_day;
    public int in_game_guild_boss_i_d;
}
public class GuildBossDataInfo
{
    public int id;
    public string guild_id;
    public int dungeon_id;
    public GuildBossExtraData extra_data;
    public int hp;
    public long date;
    public bool latest;
    public int no;
    public long time_remain;
}

public class GuildBossExtraData
{
    public GuildBossTopUserData top;
    public int max_hp;
    public string boss_id;
    public long reset_at;
    public string lock_description;
    /// <summary>
    /// Defaults to 1 rather than 0 when an instance is created without this value.
    /// </summary>
    public int level_unlock = 1;
}

public class GuildBossTopUserData
{
    public int user_id;
    public string user_name;
    public int total_damage;
    public string user_avatar;
}
public class GuildBossPlayHistory
{
    public List<GuildBossPlayData> data;
}
/// <summary>
/// Each entry pairs a guild_boss_id with a count; GuildBossPlayHistory keeps them in a plain list
/// with no lookup by id.
/// </summary>
public class GuildBossPlayData
{
    public int guild_boss_id;
    public int count;
}
