/*
 * Plain data classes, most marked Serializable, that describe world bosses and carry no logic. A
 * list model groups the current boss instances, the boss configurations and one user record; each
 * boss instance nests extra data that in turn holds a top-user entry with that user's damage
 * total.
 */
using System;
using System.Collections.Generic;

public class WorldBossGuildLeaderboardRewardData
{
    public int id;
    public string rank;
    public int trophies;
    public int boss_order;
}


[Serializable]
public class WorldBossListModel
{
    public List<WorldBossModel> current_bosses;

    public List<WorldBossConfigModel> all_boss;

    public WorldBossUserData user_data;
}
[Serializable]
public class WorldBossUserData
{
    public long date;

    public int count;
}
[Serializable]
public class WorldBossModel
{
    public int id;

    public int dungeon_id;

    /// <summary>
    /// extra_data is a reference field that can be null, so code reading max_hp, top or boss_name
    /// through it should check it first.
    /// </summary>
    public WorldBossModelExtraData extra_data;

    /// <summary>
    /// hp sits on the boss instance while max_hp sits in its nested extra_data, so a
    /// remaining-health fraction such as 250 / 1000 = 0.25 needs both objects.
    /// </summary>
    public float hp;

    public int date;

    public bool latest;

    public int no;

    public int order;

    public string code;

    public int time_remain;

    public bool is_dead;
}
[Serializable]
public class WorldBossModelExtraData
{
    public WorldBossTopUser top;

    public float max_hp;

    public int boss_id;

    public int reset_at;

    public string boss_name;

    public int limit_per_day;
}
[Serializable]
public class WorldBossTopUser
{
    public int user_id;

    public string user_name;

    public float total_damage;
}
[Serializable]
public class WorldBossConfigModel
{
    public int id;

    public string boss_name;

    public string code;

    public float hp;

    public int reset_time_day;

    public string boss_banner;

    public int dungeon_i_d;

    public int limit_per_day;

    public int buff_time;

    public string lock_description;

    public int order;

    public int in_game_world_boss_id;
}
