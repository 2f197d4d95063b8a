/// <summary>
/// Holds the data one guild boss row shows: boss health, play and ticket counts, remaining seconds
/// and the top damage dealer. It also holds lock texts, which replace the row when isLock is set.
/// </summary>
public class GuildBossItemModel
{
    public int id;
    public string bossId;
    public int inGameGuildBossCampaignId;
    public int playCount;
    public string bossBannerImageUrl;
    public int limitPlayPerDay;
    public string bossName;
    public int bossMaxHp;
    public int bossCurrentHp;
    public long startDate;
    public long remainTime;
    public GuildBossTopUserData topUser;
    public int ticketRequired;

    public int ingameBossCharId = 505001;
    public bool isLock;
    public string lockContent;
    public string lockDescription;
    public int currentTicket;
}
