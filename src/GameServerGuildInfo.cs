/*
 * Defines plain data shapes for a guild as sent by the game server. These cover core counters, an
 * owner summary, boss ticket usage, the next level's LevelUpConfig and minimum trophy rules, with
 * GuildInfoExtraData holding display details. DonateResultExtraData extends GuildInfoExtraData, so
 * fields added there also appear in donation results.
 */
using UnityEngine;

public class GameServerGuildInfo
{
    public string id;
    public string name;
    public string guild_mirai_id;
    public int owner_id;
    public GuildInfoExtraData extra_data;
    public int trophy;
    public int coin_donated;
    public int gem_donated;
    public int rank;
    public int level;
    public int member_count;
    public BossTicket boss_ticket;
    public GuildInfoOwnerData owner;
    public LevelUpConfig next_level;
    public int slot;
    public MinimumTrophyConfig minimum_trophy_config;
}
public class MinimumTrophyConfig
{
    public int guild_level;
    public int min_trophy;
    public int days_per_check;
    public int request_timeout;
}
public class GuildInfoOwnerData
{
    public int id;
    public string name;
}
public class BossTicket
{
    public int total;
    public int used;
}
public class GuildInfoExtraData
{
    public int rank;
    public string image;
    public string guild_symbol;
    public string description;
    public string contract_address;
}
