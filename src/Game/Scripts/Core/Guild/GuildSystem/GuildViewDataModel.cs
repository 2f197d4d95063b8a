/// <summary>
/// Plain field container describing one guild for display: identity and naming, ranking and level
/// figures, membership counts, pricing and earnings values, and a current-guild flag. It has no
/// behavior of its own, so consumers read and write its public fields directly.
/// </summary>
public class GuildViewDataModel {
    public GuildInfoMetadata         metadata;
    public GuildFounderSocialViewData socialViewData;
    public string                    guildId;
    public int                       guildTrophy;
    public int                       guildRank;
    public string                    guildAddress;
    public string                    guildName;
    public string                    guildAvatar;
    public string                    guildLeader;
    public int                       guildLevel;
    public int                       guildMember;
    public int                       guildMaxMember;
    public double                    slotPrice;
    public bool                      isCurrentGuild;
    
    public double guildFractionOwnersEarnings;
    public double guildMasterEarnings;
}
