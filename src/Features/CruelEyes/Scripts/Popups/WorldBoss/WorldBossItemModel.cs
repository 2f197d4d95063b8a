/// <summary>
/// Holds one world boss entry for the boss list: its ids and order, daily play limit and cost, boss
/// health, timing values, and lock state with its texts.
/// </summary>
public class WorldBossItemModel
{
    public int id;
    public int order;
    public int bossId;
    public int ingameBossCharId;
    public int inGameWorldBossCampaign;
    public int playCount;
    public string bossBannerImageUrl;
    public int limitPlayPerDay;
    public string bossName;
    public float bossMaxHp;
    public float bossCurrentHp;
    public long startDate;
    public long remainTime;
    public long endDate;
    public int playCost;
    public string lockContent;
    public string lockDescription;
    public bool isLocked;
    public string playCostItem;
}
