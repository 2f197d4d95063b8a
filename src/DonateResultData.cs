/*
 * Describes a guild as returned after a donation, with mostly the same fields as
 * GameServerGuildInfo; its extra_data extends GuildInfoExtraData with a GuildDonateData record
 * holding a date and a trophy amount.
 */
using LevelEditor.Core;
using UnityEngine;
public class DonateResultData
{
    public string id;
    public string name;
    public string guild_mirai_id;
    public int owner_id;
    public DonateResultExtraData extra_data;
    public int trophy;
    public int coin_donated;
    public int gem_donated;
    public int level;
    public int member_count;
    public int rank;

}
public class DonateResultExtraData: GuildInfoExtraData
{
    public GuildDonateData donate;
}
public class GuildDonateData
{
    public long date;
    public int trophy_amount;
}
