/*
 * Collects what the guild office detail view needs in one plain object: server guild info, level
 * config, metadata, founder social data, prices, member limits, earnings splits, the viewer's role
 * and an update allowance bounded by two timestamps.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildOfficeDetailData
{
    public GameServerGuildInfo gameServerGuildInfo;
    public LevelUpConfig currentGuildLevelConfig;
    public GuildInfoMetadata metadata;
    public GuildFounderSocialViewData verifySocialData;
    public int todayDonatedTrophies;
    public string guildId;
    public string guildName;
    public double buySlotPrice;
    public double defaultGuildPrice;
    public int maxMember;
    public string guildMaster;
    public int numberAllowUpdate;
    public long startAllowUpdateTimestamp;
    public long endAllowUpdateTimestamp;
    public SdkGuildHelper.GuildRole guildRole;
    public double guildFractionOwnersEarnings;
    public double guildMasterEarnings;
    public double guildSeatOwnerEarnings;
}
