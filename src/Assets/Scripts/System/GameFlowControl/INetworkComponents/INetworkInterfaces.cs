/*
 * Declares the contracts that config data, character visuals, passive spells, object pooling and
 * UI screens are written against, with no implementations of their own. Config interfaces (fusion
 * parts, shop sections and items, challenge settings, spell indicator shapes) are mostly
 * read-only, with a few setters. Pools and pooled objects refer to each other through Pool,
 * GetObject and ReleasePoolObject. Browser lists follow a datasource/delegate split: a datasource
 * exposes GetDataCount and GetDataAt(index), and the matching delegate reports actions back by the
 * same int index.
 */
using Mirai;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

#region Config

/// <summary>
/// Only SkinColor1 and SkinColor2 have setters. Every other shading value, mesh and texture of a
/// part is read-only through this interface.
/// </summary>
public interface ICharacterFusionPartData
{
    public Mesh Part { get; }

    public Color SkinColor1 { get; set; }

    public Color SkinColor2 { get; set; }

    public Color Scute { get; }

    public Color EyeWhiteColor { get; }

    public Color EyeBlackColor { get; }

    public Color TeethColor { get; }

    public Texture MainTexture { get; }

    public Texture EmissionTexture { get; }

    public float ToonRampSmoothness { get; }

    public Color ToonRampTint { get; }

    public float ToonRampOffset { get; }

    public float ToonRampOffsetPoint { get; }

    public float RimPower { get; }

    public float RimBrightness { get; }

    public float Ambient { get; }

    public Texture NormalMap { get; }
}
/// <summary>
/// Adds a horn mesh plus position and rotation offsets on top of the shared part data, so a horn
/// part can be used wherever ICharacterFusionPartData is expected.
/// </summary>
public interface ICharacterHornFusionPartData : ICharacterFusionPartData
{
    public Mesh HornMesh { get; }

    public Vector3 PositionOffset { get; }

    public Vector3 RotationOffset { get; }
}

public interface ICharacterFusionData
{
    public Color BaseSkinColor1 { get; }

    public Color BaseSkinColor2 { get; }

    public ICharacterFusionPartData BodyPart { get; }

    public ICharacterFusionPartData HandPart { get; }

    /// <summary>
    /// Typed as the base part interface, so reading HornMesh or the offsets needs a type check or
    /// cast to ICharacterHornFusionPartData.
    /// </summary>
    public ICharacterFusionPartData HeadHornPart { get; }

    public ICharacterFusionPartData LegPart { get; }
}

/// <summary>
/// All three collections are exposed as IEnumerable, so callers get no count or index and must
/// enumerate to read them.
/// </summary>
public interface IShopData
{
    #region Sections

    public IEnumerable<ISectionData> SectionDatas { get; }
    #endregion


    #region Individual bundles
    public IEnumerable<IShopItemData> BundleDatas { get; }

    #endregion

    #region Purchiased ids
    public IEnumerable<string> PurchasedIds { get; }
    #endregion
}

public interface ISectionData
{
    public int Id { get; }

    public string Name { get; }

    public string Category { get; }

    /// <summary>
    /// Order is nullable, so a section may carry no order value, and sorting code has to decide
    /// where null goes.
    /// </summary>
    public int? Order { get; }

    public string LayoutCode { get; set; }

    public string TemplateCode { get; }

    public bool ListInShop { get; }
}

/// <summary>
/// Read-only apart from SectionId and ItemLayout, which callers can reassign. Ids, amounts and
/// rarities come as separate lists of strings and ints.
/// </summary>
public interface IShopItemData
{
    public string Id { get; }

    public string Pack { get; }

    public List<string> HeroIds { get; }

    public List<string> ItemIds { get; }

    public List<string> BonusItem { get; }

    public List<int> BonusItemAmount { get; }

    public List<int> ItemAmount { get; }

    public List<int> ItemAmountDisplay { get; }

    public List<string> EquipmentIds { get; }

    public List<int> EquipmentsAmount { get; }

    public List<int> EquipmentRarity { get; }

    public int SectionId { get; set; }

    public string Name { get; }

    public float Price { get; }

    public string PlayStoreProductCode { get; }

    public string AppStoreProductCode { get; }

    public bool HasSaleOffPrice { get; }

    public int SaleOffPrice { get; }

    public bool UseGameItem { get; }

    public int ItemTypePrice { get; }

    public bool UseAd { get; }

    public string AdItemName { get; }

    public int Limit { get; }

    public string LimitType { get; }

    public string IconPath { get; }

    public string VfxBackPath { get; }

    public string VfxFrontPath { get; }

    /// <summary>
    /// Nullable: check HasValue before using it, since a missing end time is null rather than 0.
    /// </summary>
    public long? TimeEnd { get; }



    public string ItemLayout { get; set; }

    /// <summary>
    /// Returns a single product code string, alongside the two per-store code properties.
    /// </summary>
    public string GetStoreIapProduct();

    public int TodayPurchasedCount { get; }

    public int AllPurchaseCount { get; }

    public long RefreshAt { get; }

    public bool IsSoldOut { get; }
}

/// <summary>
/// Mixes settable snake_case fields, which hold ids and plain values, with get-only Challenge_*
/// members that expose typed condition, win, debuff and reward objects.
/// </summary>
public interface IChallengeAdventureConfig
{
    string challenge_id { get; set; }

    int adventure_id { get; set; }

    string name { get; set; }

    string description { get; set; }

    int dungeon_id { get; set; }

    List<string> challenge_win_condition_ids { get; set; }

    List<string> challenge_condition_ids { get; set; }

    List<string> challenge_debuff_ids { get; set; }

    string challenge_reward_id { get; set; }

    string challenge_reward_ranking_id { get; set; }

    int Lock { get; set; }

    IEnumerable<IChallengeCondition> Challenge_join_conditions { get; }

    IEnumerable<IChallengeWinConfig> Challenge_win_conditions { get; }

    IEnumerable<IChallengeDebuff> Challenge_debuff { get; }

    IEnumerable<IChallengeRankingReward> Challenge_reward_ranking { get; }

    IChallengeReward Challenge_reward { get; }

    int GetFloor();
}

public interface IChallengeCondition
{
    string challenge_condition_id { get; set; }

    string hero_id { get; set; }

    string hero_class { get; set; }

    string hero_attack_type { get; set; }

    int hero_level { get; set; }

    string description { get; set; }

    /// <summary>
    /// Each entry pairs a fulfilled flag with its description through the named tuple elements
    /// is_fulfil and desc.
    /// </summary>
    List<(bool is_fulfil, string desc)> GetConditions();
}

public interface IChallengeDebuff
{
    string challenge_debuff_id { get; set; }

    string hero_skill { get; set; }

    string debuff_hero { get; set; }

    string buff_monster { get; set; }

    string description { get; set; }

    List<string> GetBuffs();

    int GetBuffId();

    int GetDebuffId();
}

public interface IChallengeReward
{
    int id { get; set; }

    string challenge_reward_id { get; set; }

    List<int> item_ids { get; set; }

    List<int> item_values { get; set; }

    List<int> item_rarities { get; set; }

    List<int> equipment_ids { get; set; }

    List<int> equipment_values { get; set; }

    List<int> equipment_rarities { get; set; }

    /// <summary>
    /// Tuple elements are unnamed, so callers rely on element order (Item1, Item2) alone.
    /// </summary>
    List<(int, int)> GetItems();

    List<(int, int)> GetEquips();
}

public interface IChallengeRankingReward : IChallengeReward
{
    /// <summary>
    /// rank is text while IsInRank takes an int, so a numeric rank is checked through the method
    /// rather than by comparing against rank directly.
    /// </summary>
    string rank { get; set; }

    public bool IsInRank(int compareRank);
}

/// <summary>
/// GetWinCondition returns an unnamed (bool, string) pair, read as Item1 and Item2.
/// </summary>
public interface IChallengeWinConfig
{
    string challenge_win_condition_id { get; set; }

    string challenge { get; set; }

    int amount { get; set; }

    string type { get; set; }

    (bool, string) GetWinCondition();
}

/// <summary>
/// Shape values for a spell indicator: radii and a cone angle as floats, and a rectangular area
/// size as a Vector3.
/// </summary>
public interface ISpellIndicatorConfig
{
    string IndicatorConfigName { get; }

    float RangeRadius { get; }

    float ConeAngle { get; }

    float LocationAoeRadius { get; }

    Vector3 RectAoeSize { get; }
}
#endregion

#region Character
public interface ICharacterFusionPart
{
    void SetFusionPartData(ICharacterFusionPartData data);
}

#endregion

#region NFT
/// <summary>
/// The six TriggerAt* methods line up one-to-one with the six PassiveTriggerCondition members
/// (TakeDamage, Reload, NormalAtk, LevelClear, Attack, StartGame). Extra context arrives as untyped
/// object[] arrays, so sender and receiver must agree on element order and types.
/// </summary>
public interface ICharacterNFTSpell
{
    public CombatSystem.Core.IAttackableUnit Owner { get; set; }

    public List<INFTSpellPassive> SpellTriggerLevelCleared { get; set; }

    public void TriggerAtTakeDamage();

    public void TriggerAtReload();

    public void TriggerAtNormalAtk();

    public void TriggerAtLevelCleared();

    public void TriggerAtAtk();

    public void TriggerAtStartGame();

    public void SpellsUpdate(float dt);

    void SetTakeDamgeAdditionalData(object[] datas);

    public void SetAtkAdditionalData(object[] datas);
}

/// <summary>
/// Owner and Data both have setters, so a passive can be given its owner and config after creation.
/// OnUpdate takes the same float dt as SpellsUpdate.
/// </summary>
public interface INFTSpellPassive
{
    public CombatSystem.Core.IAttackableUnit Owner { get; set; }

    public INFTPassiveSpellData Data { get; set; }

    public void OnTrigger();

    public void OnUpdate(float dt);

    public void SetAdditionData(object[] datas);
}

public interface INFTPassiveSpellData
{
    public int ID { get; set; }

    public string Description { get; set; }

    public string Name { get; set; }

    public string IconPath { get; set; }

    public string TriggerConditionDesc { get; set; }

    public int sRarityValue { get; set; }

    public int ssRarityValue { get; set; }

    public int ssrRarityValue { get; set; }

    public int ssrpRarityValue { get; set; }

    public PassiveTriggerCondition TriggerCondition { get; set; }

    public bool isUpdate { get; set; }
}
#endregion

#region Behavior

/// <summary>
/// Body parts, bones and graphic parts share one shape: a string-keyed dictionary of data, an Init
/// method, and a lookup by string name that returns a GameObject, Transform or Renderer.
/// </summary>
public interface IBodyPartManager
{
    public Dictionary<string, CombatSystem.Core.IBodyPartData> Parts { get; }

    void InitParts();

    GameObject GetBodyPart(string name);
}

public interface IBoneManager
{
    public Dictionary<string, CombatSystem.Core.IBoneData> Bones { get; }

    void InitBones();

    Transform GetBone(string name);
}

public interface IGraphicPartManager
{
    public Dictionary<string, CombatSystem.Core.IGraphicPartData> Parts { get; }

    void InitParts();

    Renderer GetGraphicPart(string name);
}
#endregion

#region Interface
/// <summary>
/// Its five callbacks (down, up, drag, hold, clear) mirror the five OnSpellInput* ids in EventID.
/// </summary>
public interface IJoystickHelper
{
    public Joystick Joystick { get; }

    public void OnJoyStickPointerDown();

    public void OnJoyStickPointerUp();

    public void OnJoyStickDrag();

    public void OnJoyStickHold();

    public void OnJoyStickClear();
}
#endregion

#region UIWindow

#region SubInterface
public interface IBackClickHandler
{
	void BackClick();
}

public interface IActionPhaseUIManager
{
	InGameWindow GetInGameWindow();
}
#endregion

#region Window
/// <summary>
/// Holds two separate back-button flags, HideBackButton and ShouldHeaderBarShowButtonBack, plus an
/// Action for the back press.
/// </summary>
public interface IHeaderBarAppearanceConfig
{
    string HeaderBarWindowName { get; }

    bool HideBackButton { get; }

    bool ShouldHeaderBarShowWindowName { get; }

    bool ShouldHeaderBarShowButtonBack { get; }

    bool ShouldHeaderBarShowCurrencyButtons { get; }

    bool ShouldHeaderBarShowOptionButtons { get; }

    System.Action OnBackAction { get; }
}
#endregion

#endregion

#region ObjectPool
/// <summary>
/// Pool and pooled object reference each other. The pool hands out objects with GetObject and takes
/// them back with ReleasePoolObject, and CreateObject is the factory delegate it exposes for new
/// instances.
/// </summary>
public interface IObjectPooler
{
    IPoolableObject PoolableObject { get; }

    IPoolableObject GetObject();

    System.Func<IPoolableObject> CreateObject { get; }

    void ReleasePoolObject(IPoolableObject obj);

    void ReleaseAll();

    void ClearPool();
}

public interface IPoolableObject
{
    /// <summary>
    /// Pool is settable, so an object can be attached to a pool. Allocated is also settable, while
    /// Released is read-only.
    /// </summary>
    IObjectPooler Pool { get; set; }

    bool Allocated { get; set; }

    bool Released { get; }

    /// <summary>
    /// additionalData defaults to null, so callers with nothing extra pass only position and
    /// rotation.
    /// </summary>
    void Init(Vector3 position, Quaternion rotation, object additionalData = null);

    /// <summary>
    /// shouldDestroy defaults to false, so Release() with no argument is the same as
    /// Release(false).
    /// </summary>
    void Release(bool shouldDestroy = false);

    void RemoveFromPool();
}
#endregion

#region Others

public interface IResetOnStartPlay
{
    public void ResetOnStartPlay();
}

public interface IResetOnBuild
{
    public void ResetOnBuild();
}
#endregion

#region CommonControl

public interface ITabBar
{
    int TabCount { get; set; }

    bool IsInitialized { get; set; }
}

#endregion

#region Leaderboard




public enum LayoutType
{
    grid,

    horizontal,

    special
}
#endregion

#region Hero Upgrade

public interface IItemView<T>
{
    void Setup(T data);
}

#endregion

#region Fashion
/// <summary>
/// Exposes separate HeadPart and HornPart, while ICharacterFusionData carries one combined
/// HeadHornPart, so ApplyFusionData receives four part data for five parts.
/// </summary>
public interface IFusionController
{
    ICharacterFusionPart HeadPart { get; }

    ICharacterFusionPart BodyPart { get; }

    ICharacterFusionPart HandPart { get; }

    ICharacterFusionPart LegPart { get; }

    ICharacterFusionPart HornPart { get; } 

    void ApplyFusionData(ICharacterFusionData data);
}
#endregion

#region Mail & Avatar

/// <summary>
/// Same datasource shape as the other browsers: GetDataCount says how many items exist, and
/// GetDataAt fetches one by int index.
/// </summary>
public interface IMailBrowserDatasource
{
    MailBoxItemData GetDataAt(int index);

    int GetDataCount();
}

public interface IMailBrowserDelegate
{
    void OnMailClicked(int index);
}

public interface IAvatarBrowserDatasource
{
    AvatarModel GetDataAt(int index);

    int GetDataCount();
}


#endregion

#region Guild
public interface IGuildDatasource
{
    /// <summary>
    /// forcedFetch and throwException both default to false, so a call with only guildId uses
    /// neither option.
    /// </summary>
    Task<GameServerGuildInfo> GetGameServerGuildInfo(string guildId,  bool forcedFetch = false, bool throwException = false);

    Task<string> GetGuildOwnerName(GuildData guild);

    Task<GuildDataModel> GetMyGuildData();

    Task<GuildOfficeDetailData> GetMyGuildDetailData();

    Task<GuildUserProfileDetailDataModel> GetUserProfile();

    /// <summary>
    /// isInThisGuild defaults to true.
    /// </summary>
    Task<List<GuildMemberViewData>> GetGuildMembers(string guildId, bool isInThisGuild = true);

    /// <summary>
    /// IsInGuild and HasSeatOnSale return a plain bool, unlike the Task-returning members, so they
    /// answer without awaiting.
    /// </summary>
    bool IsInGuild();

    bool HasSeatOnSale();

    Task<bool> CheckAndShowKickedUser();
}

public interface IGuildBrowserDatasource
{
    public GuildDataModel GetDataAt(int index);

    public int GetDataCount();
}

public interface IGuildBrowserDelegate
{
    void OnItemClicked(int index);
}

public interface IGuildSharesBrowserDatasource
{
    public GuildSharesDataModel GetDataAt(int index);

    public int GetDataCount();
}

public interface IGuildSharesBrowserDelegate
{
    void OnItemSellSharesClicked(int index);

    void OnItemBuySharesClicked(int index);
}

public interface IGuildMemberBrowserDatasource
{
    public GuildMemberModel GetDataAt(int index);

    public int GetDataCount();
}

public interface IGuildMemberBrowserDelegate
{
    /// <summary>
    /// Receives both the index and the member model, so the handler need not look the item up
    /// again.
    /// </summary>
    void OnKickUser(int index, GuildMemberModel item);
}


public interface IGuildQuestBrowserDatasource
{
    GuildQuestItemModel GetDataAt(int index);

    int GetDataCount();
}

public interface IGuildQuestBrowserDelegate
{
    void OnQuestItemAction(int index);
}

public interface IGuildHistoryBrowserDatasource
{
    GuildActivityModel GetDataAt(int index);

    int GetDataCount();
}


#endregion

#region Guild Rent Nft

#endregion


#region Guild User Rent Nft

public interface IGuildUserHistoryBrowserDatasource
{
    GuildUserHistoryItemModel GetDataAt(int index);

    int GetDataCount();
}
public interface IGuildUserHistoryBrowserDelegate
{
    public void OnItemSelect(int index);
}


#endregion

#region Guild Boss


public interface IGuildBossBrowserDelegate
{
	void OnPlayAsync(int index);

	void OnItemRefresh(int index);

	void OnViewLeaderboard(int index);

	void OnSelect(int index);
}


#endregion

#region Monster Defeat
public interface IMonsterDefeatPersonalLeaderboardDataSource
{
	MonsterDefeatPersonalLeaderboardDataModel GetDataAt(int index);

    int GetDataCount();
}

#endregion

#region World Boss

public interface IWorldBossBrowserDatasource
{
	WorldBossItemModel GetDataAt(int index);

	int GetDataCount();
}

public interface IWorldBossBrowserDelegate
{
	void OnPlayAsync(int index);

	void OnItemRefresh(int index);

	void OnOpenLeaderboard(int index);

	void OnSelect(int index);
}

public interface IWorldBossPersonalLeaderBoardDatasource
{
	WorldBossPersonalLeadboardDataModel GetDataAt(int index);

	int GetDataCount();
}


#endregion

public interface IBuffBookBrowserDatasource
{
    /// <summary>
    /// Count and item lookup both take a Pagination value, so an index only has meaning together
    /// with the pagination state it was counted under.
    /// </summary>
    BuffBookItemData GetDataAt(int index, BuffBookBrowser.Pagination paginationState);

    int GetDataCount(BuffBookBrowser.Pagination paginationState);
}

public interface IBuffBookBrowserDelegate
{
    /// <summary>
    /// Reports a selected id rather than a list index, unlike the other browser delegates.
    /// </summary>
    void OnItemSelected(int id);
}

public interface IAdBuffBrowserDatasource
{
    AdBuffItemViewData GetDataAt(int index);

    int GetDataCount();
}

public interface IAdBuffBrowserDelegate
{
	void OnItemViewAd(int index);
}

/// <summary>
/// Controller side of the popup: it holds an ILeaderboardRewardPopupDelegate and receives property,
/// claim, close and page-change calls, while the delegate receives the display updates.
/// </summary>
public interface IEventLeaderboardRewardPopupController
{
    ILeaderboardRewardPopupDelegate Delegate { get; set; }

    void OnSetProperties(IEventLeaderboardRewardPopupPropertyData property);

    void OnClaimAction();

    void OnWindowClose();

    void OnChangePagination(int page);
}

public interface IEventLeaderboardRewardPopupPropertyData
{
    string Title { get; }

    string Subtitle { get; }

    string TableTitle { get; }
}

public interface ILeaderboardRewardPopupDelegate
{
    void CloseWindow();

    void SetClaimButtonText(string text);

    void SetFrameBackground(Sprite sprite);

    void SetHeaderLeaderboard(Sprite sprite);

    void SetRankComponent(int rank);

    void SetTextCurrentTargetName(string name);

    void ActiveCharacterRenderer(bool value);

    void ActiveGuildAvatarRenderer(bool value);

    void ActiveGuildDes(bool value);

    void ApplyGuildAvatar(string path);

    void RenderCharacter3D(int characterId, IEnumerable<CharVisualComponent.ShowHeroEquipmentData> equipment);

    void ShowCurrentRewardedItem(IEnumerable<RankingRewardItemModel> rankingRewards);

    void ActivePagination(bool value);

    void SetPagination(int currentPage, int maxPages);

    /// <summary>
    /// duration defaults to 0 and isUseDefaultParticle to true, so PlayEffectClaim(callBack) uses
    /// both defaults.
    /// </summary>
    void PlayEffectClaim(System.Action callBack, float duration= 0, bool isUseDefaultParticle = true);

    /// <summary>
    /// Both Replace methods hand back the spawned instance through an out parameter rather than a
    /// return value.
    /// </summary>
    void ReplaceTitleIconObject(GameObject iconObjectPrefab, out GameObject spawnedIconObject);

    void ReplaceContentObject(GameObject contentObjectPrefab, out GameObject spawnedObject);

    void ShowTrophiesRewards(bool active, int value = 0);

    void OnClaimRewardDone();
}
