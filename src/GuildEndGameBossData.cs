/*
 * Records one user's damage against a guild boss and whether that fight ended; its extra data type
 * declares no fields.
 */
using UnityEngine;

public class GuildEndGameBossData
{
    public int id;

    public string guild_id;

    public int user_id;

    public GuildEndGameBossDataExtraData extra_data;

    public int damage;

    public int guild_boss_id;

    public bool ended;
}
public class GuildEndGameBossDataExtraData
{
    
}
