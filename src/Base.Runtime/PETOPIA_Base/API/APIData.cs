/*
 * A container for client-side session state: login tokens plus one view model per game feature,
 * all created when APIData is constructed. The ViewModelFetch entries hold lambdas that call
 * APIGame only when invoked, so construction itself sends no requests. The two async methods
 * forward to APIGame and let any exception reach the caller.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

[System.Serializable]
public class APIData
{
    /// <summary>
    /// Holds the access and refresh tokens from login, starting empty.
    /// </summary>
    public DataLoginToken tokenData = new DataLoginToken();

    /// <summary>
    /// Unlike most properties here, this one has no [field: SerializeField], so Unity does not
    /// serialize its backing field.
    /// </summary>
    public MyInfoViewModel VmMyInfo { get; set; } = new MyInfoViewModel();

    [field: UnityEngine.SerializeField]
    public DungeonGameViewModel GameViewModel { get; set; } = new DungeonGameViewModel();

    [field: UnityEngine.SerializeField]
    public ListHeroViewModel VmListHero { get; set; } = new ListHeroViewModel();

    [field: UnityEngine.SerializeField]
    public EquipmentViewModel EquipmentViewModel { get; set; } = new EquipmentViewModel();

    [field: UnityEngine.SerializeField]
    public ShopViewModel ShopViewModel { get; set; } = new ShopViewModel();

    [field: UnityEngine.SerializeField]
    public QuestViewModel QuestViewModel { get; set; } = new QuestViewModel();

    [field: UnityEngine.SerializeField]
    public DailyRewardViewModel DailyRewardViewModel { get; set; } = new DailyRewardViewModel();

    [field: UnityEngine.SerializeField]
    public OnlineGiftViewModel OnlineGiftViewModel { get; set; } = new OnlineGiftViewModel();

    [field: UnityEngine.SerializeField]
    public BaseEventViewModel EventViewModel { get; set; } = new BaseEventViewModel();

    [field: UnityEngine.SerializeField]
    public GuildViewModel GuildViewModel { get; set; } = new GuildViewModel();

    [field: UnityEngine.SerializeField]
    public ViewModelFetch<List<ReferralQuestModel>> VmListReferralQuest { get; set; }
        = new ViewModelFetch<List<ReferralQuestModel>>(() => APIGame.GetReferralQuestList(), null);

    [field: UnityEngine.SerializeField]
    public ViewModelFetch<List<GuildSeasonDataModel>> VmListGuildSeason { get; set; }
        = new ViewModelFetch<List<GuildSeasonDataModel>>(() => APIGame.GetListGuildSeason("abc"), null);

    [field: UnityEngine.SerializeField]
    public DailyAddBuffViewModel DailyAdBuffViewModel { get; set; } = new DailyAddBuffViewModel();

    [field: UnityEngine.SerializeField]
    public MonsterDefeatViewModel VmMonsterDefeat { get; set; } = new MonsterDefeatViewModel();

    [field: UnityEngine.SerializeField]
    public WorldBossViewModel WorldBossViewModel { get; set; } = new WorldBossViewModel();

    [field: UnityEngine.SerializeField]
    public ViewModelFetch<List<MysticalShopData>> VmListMysticalShop { get; set; }
    = new ViewModelFetch<List<MysticalShopData>>(() => APIGame.GetMysticalShop(), null);

    [field: UnityEngine.SerializeField]
    public ViewModelFetch<List<LunarEventData>> VmListLunarEvent { get; set; }
     = new ViewModelFetch<List<LunarEventData>>(() => APIGame.GetLunarEventData(), null);

    [field: UnityEngine.SerializeField]
    public ViewModelFetch<List<LunarCheckInData>> VmListLunarCheckIn { get; set; }
       = new ViewModelFetch<List<LunarCheckInData>>(() => APIGame.GetCheckInLunarVentData(), null);

    [field: UnityEngine.SerializeField]
    public WorldBossViewModel WorldBossViewMovel { get; set; } = new WorldBossViewModel();

    [field: UnityEngine.SerializeField]
    public PersonalLeaderboardViewModel PersonalLeaderboardViewModel { get; set; } = new PersonalLeaderboardViewModel();

    [field: UnityEngine.SerializeField]
    public RerollConfigViewModel RerollConfigViewModel { get; set; } = new RerollConfigViewModel();

    [field: UnityEngine.SerializeField]
    public MailBoxViewModel MailBoxViewModel { get; set; } = new MailBoxViewModel();


    /// <summary>
    /// No SerializeField attribute, so this is not part of Unity serialization.
    /// </summary>
    public ArenaViewModel ArenaViewModel { get; set; } = new ArenaViewModel();


    /// <summary>
    /// Returns APIGame.CheckHealthy's result. Network or server failures are rethrown rather than
    /// mapped to false.
    /// </summary>
    public async Task<bool> CheckServerHealthy()
    {
        try
        {
            return await APIGame.CheckHealthy();

        }
        catch (System.Exception ex)
        {
            throw ex;
        }
    }

    /// <summary>
    /// Forwards the uri to APIGame.RequestMiraiShopTokenUri and rethrows any failure.
    /// </summary>
    public async Task<MiraiShopData> RequestMiraiShopTokenUri(string uri)
    {
        try
        {
            return await APIGame.RequestMiraiShopTokenUri(uri);

        }
        catch (System.Exception ex)
        {
            throw ex;
        }
    }
}
