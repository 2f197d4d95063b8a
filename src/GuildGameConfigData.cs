/*
 * Holds guild-wide configuration: donation options that grant trophies for an item quantity, and
 * per-level upgrade rules. LevelUpConfig is also used as GameServerGuildInfo.next_level.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildGameConfigData
{
    public List<DonateConfig> donate_config;
    public List<LevelUpConfig> level_up_config;
}
public class DonateConfig
{
    public string item_id;
    public int quantity;
    public int trophies;
}
public class LevelUpConfig
{
    public int level;
    public int trophies;
    public int gem;
    public int slot;
    public int quest;
    public int boss;
    public int bossTicket;
    public int max_trophies_user_donate;
    public int max_trophies_perDay;
}
