/*
 * Uses the same field names as GuildEndGameBossData: one user's damage in a guild boss fight and
 * whether it ended. Its extra data type declares no fields.
 */
using UnityEngine;
using CombatSystem.Core;
using CombatSystem.Model;
public class GuildNewBossGameData
{
    public int id;

    public int damage;

    public bool ended;

    public GuildNewBossGameDataExtraData extra_data;

    public int guild_boss_id;

    public string guild_id;

    public int user_id;
}
public class GuildNewBossGameDataExtraData
{
    
}
