/*
 * Shared vocabularies for the game flow: enums for scenes, play modes, UI windows, game states,
 * event ids, shop, login, rarity and tracking categories, plus fixed paths, limits and timings in
 * GameConst. Small structs group values that belong together, such as a spell slot with a
 * direction, or the mode, campaign, dungeon, floor and difficulty of a cleared level. No enum here
 * sets explicit values, so each member's number is its position counted from 0, and default(T) is
 * always the first member.
 */
using UnityEngine;

/// <summary>
/// Prefixes are spelled both GamePlay_ and Gameplay_. ToString and Enum.Parse use the exact
/// spelling, so any name built or parsed from text must match each member's casing.
/// </summary>
public enum SceneNameType
{
    BeforeSplash,
    InitResource,
    MainMenu,
    DungeonSelection,
    GamePlay_Campaign,
    GamePlay_Adventure,
    GamePlay_Adventure_Infinite,
    Gameplay_EventRace,
    Gameplay_GuildBoss,
    Gameplay_Adventure_Mode2,
    Gameplay_WorldBoss,
    Gameplay_Survival,
    Gameplay_PvpArena,
}

/// <summary>
/// Undefined is 0, so a freshly created LevelClearEventData, or any unset field of this type, reads
/// as Undefined rather than Campaign.
/// </summary>
public enum GameplayModes
{
    Undefined,
    Campaign,
    Adventure,
    InfinityAdventure,
    RacingEvent,
    GuildBoss,
    WorldBoss,
}

/// <summary>
/// Undefined sits mid-list at value 32, after DailyLoginPopup at 31. So default(UINameType) is
/// SceneLoadingScreen, not Undefined, and inserting a member before the end shifts every later
/// value.
/// </summary>
public enum UINameType
{
    SceneLoadingScreen,
    LoadingScreen,
    MainMenuWindow,
    ChapterSelectionWindow,
    HeroSelectionWindow,
    HeroMoreDetailWindow,
    InGameWindow,
    BuffSelectingWindow,
    GameResultWindow,
    PauseGameWindow,
    AdventureWindow,
    AdventureDetailLayout1,
    AdventureDetailLayout2,
    StartingFloorSelectionPopup,
    AdventureGameResultWindow,
    RewardCollectedPopup,
    ListHeroWindow,
    ConfirmPopup,
    ForestDealerSpinWheelWindow,
    Toast,
    BuffInfoWindow,
    ReviveHeroWindow,
    MailBoxPopup,
    SettingWindow,
    EnergyPurchaseWindow,
    ShopWindow,
    LoadingProcessPanel,
    RewardHero,
    LoginWindow,
    StageProgressBarPanel,
    InventoryWindow,
    DailyLoginPopup,
    Undefined,
    AppRatingWindow,
    ApiLoadingScreen,
    UnlockHero,
    HeaderBarPanel,
    QuestWindow,
    LuckySpinsWindow,
    ArenaWindow,
    RacingEventPopup,
    RacingEventGameResultWindow,
    BoxOpenPanel,
    GuildWindow,
    GuildInfoWindow,
    GuildMemberWindow,
    CreateGuildWindow,
    LevelUpGuildWindow,
    GuildSettingWindow,
    GuildChatWindow,
    GuildDonateWindow,
    GuildBossWindow,
    GuildBossRankingRewardWindow,
    GuildQuestWindow,
    GuildRentNftWindow,
    GuildRentLeaseNftHeroWindow,
    GuildLeaseNftPopup,
    ReferralProgramWindow,
    SellSlotGuildWindow,
    GuildBuySeatWindow,
    SellBuyFractionWindow,
    SpecialOfferWindow,
    GoldPackPanel,
    EquipPackPanel,
    Day7PackPanel,
    GuildSeasonWindow,
    GuideGuildSeasonWindow,
    UserFeedbackPopup,
    PersonalLeaderboardWindow,
    MonsterDefeatWindow,
    TrophyRewardPopup,
    WorldBossWindow,
    WorldBossLeaderboardPopup,
    GuildInformationPopup,
    MonsterLeaderboardPopup,
    SurvivalEventWindow,
    AdBuffPopup,
    GuildOfficeMemberOptionPopup,
    GuildKickMemberConfirmPopup,
    EventLeaderboardRewardPopup,
    MysticalShopPopup,
    LunarEventTriggerPopup,
    LunarEventShopPopup,
    IAPConfirmPopup,
    InfoPopup,
    LunarCheckInPopup,
    ItemDetailPopup,
    OtherUserProfilePopup,
    ShopRazerWindow,
    RentingWindow
}

/// <summary>
/// None is 0 and the default. Adventure_SelectStarterBuff follows SelectStarterBuff and takes value
/// 10.
/// </summary>
public enum GameStates
{
    None,
    Initialize,
    WaitForStart,
    Start,
    Running,
    Pause,
    UnPause,
    LevelCleared,
    End,
    SelectStarterBuff,

    //================================================
    //Game Mode Adventure
    //================================================
    Adventure_SelectStarterBuff
}

public static class GameConst
{
    /// <summary>
    /// Composite format string: string.Format(RESOURCES_OBJECT_PATH, "Example") yields
    /// "ScriptableObjects/Example".
    /// </summary>
    public const string RESOURCES_OBJECT_PATH = "ScriptableObjects/{0}";
    /// <summary>
    /// Both prefixes end with a slash, so a name is appended directly; for example, PATH_LOAD_POPUP
    /// + "ConfirmPopup" gives "UI/Popups/ConfirmPopup".
    /// </summary>
    public const string PATH_LOAD_WINDOW = "UI/Windows/";
    public const string PATH_LOAD_POPUP = "UI/Popups/";

    public const int MAX_LENGTH_USER_NAME = 10;

    public const int MAX_LENGTH_GUILD_NAME = 15;

    /// <summary>
    /// With at most 10 special shop items at 5 per row, a full set fills two rows (10 / 5 = 2).
    /// </summary>
    public const int MAX_SPECIAL_SHOP_ITEM_COUNT = 10;

    public const int MAX_SPECIAL_SHOP_ITEM_PER_ROW = 5;

    public const string ERROR_CAN_NOT_CLAIM = "Can not claim reward";

    public const float ANIM_NORMAL_DURATION_TIME = 0.25f;
}

/// <summary>
/// Like the other enums, members are numbered by position from 0, so inserting one shifts every
/// later number. Damage, heal and buff each come as a base id followed by Before, Take and After
/// ids.
/// </summary>
public enum EventID
{
    SceneStartLoading,
    SceneBeingLoading,
    SceneFinishLoading,
    CharacterHpChange,
    CharacterDie,

    GameBegin,
    GameLevelCleared,
    LevelGateOpen,

    GoToNextLevel,

    CreateChampion,
    DamageEvent,
    BeforeTakeDamageEvent,
    TakeDamageEvent,
    AfterTakeDamageEvent,

    HealEvent,
    BeforeTakeHealEvent,
    TakeHealEvent,
    AfterTakeHealEvent,

    CharacterSpellsChange,
    MainWeaponSpellAmmoChange,

    AddDungeonBuff,
    RemoveDungeonBuff,

    ObjectRemoved,

    BuffEvent,
    BeforeTakeBuffEvent,
    TakeBuffEvent,
    AfterTakeBuffEvent,
    ProcessBuffEvent,
    ProcessBuffEventWithData,

    //Input event
    OnMovementInputHold,
    OnMovementInputUp,

    OnSpellInputDown,
    OnSpellInputUp,
    OnSpellInputDrag,
    OnSpellInputHold,
    OnSpellInputClear,

    OnKeyboardSpellInputDown,
    OnKeyboardSpellInputUp,

    AutoAimSelected,

    GameStateChanged,

    TriggerShowSpellIndicator,
    TriggerRotateSpellIndicator,

    SpellStateChanged,
    SpellStatusChanged,

    SpawnMonster,

    RegisterBossCharacter,

    //UI Event
    OpenWindow,
    CloseWindow,

    ShowPanel,
    HidePanel,

    UpdateUICoinCollected,

    PlayGame,

    ChangeEquip,
    ChooseEquip,

    UserInventoryItemUpdate,
    UserEquipItemUpdate,
    PostExtractItem,

    SuccessLevelUpEquipment,

    LevelUpHero,

    ShowCharacterRenderer,

    OnTriggerSpawnArea,

    OnSpinFinished,

    OnExpEarned,

    TriggerFloatText,

    TriggerClearAllFloatText,

    TriggerReloadText,

    AccountLevelUp,

    AllMonsterDied,
    HeroRevived,

    LoadingProcessPanelUpdateValue,
    LoadingProcessPanelSetNote,

    ShowAds,

    BeginWatchingAds,
    EndWatchingAds,

    PurchaseIapProduct,

    OnChangeCharacterGallery,

    ChangeHeaderBarAppearance,

    PauseGame,
    UnpauseGame,

    CheatNextLevel,
    CheatReloadLevel,
    CheatGoToLevel,

    OnBuffDuration,

    OnShowTimeIngame,

    IngameTimeUpdate,

    OnOpenBoxSuccess,

    OnUpdateGuild,
    
    SpellLockByDebuff,

    SelectDungeonBuff,
    
    MonsterEventRegistered,

    SuccessUpgradeRarityEquipment,

    OpenHeroDetailFromGameplay
}

/// <summary>
/// slot is a byte, so it holds 0 to 255. As a struct, each assignment or argument pass copies both
/// fields.
/// </summary>
public struct SpellInputEventData
{
    public byte slot;
    public Vector2 direct;
}

public struct ExtractEquipDataModel
{
    public int id;
    public int amount;
}

/// <summary>
/// Open and Close take no arguments and return nothing, so any state either call needs lives in the
/// implementer.
/// </summary>
public interface IPanel
{

    void Open();

    void Close();

}

public interface IPullToRefreshGraphic
{
    void OnPull(float direction);
}

public enum ShopType
{
    Normal,
    Razer
}

public enum TabName
{
    Hero_Info,
    Hero_Inventory,
    Hero_Upgrade,
    Hero_Skill,
}

public enum LoginType
{
    LOGIN,

    APPLE,

    GOOGLE,

    FACEBOOK,

    REGISTER,

    FORGOT
}

public enum GotoWindownType
{
    Shop,
    Login7day,
    Campaign,
    Event
}

public enum TypeAppearItemDetail
{
    None,
    Left,
    Right,
    Below,
    Above,
}

public enum TypeResource
{
    None,
    NormalItem,
    Equipment,
    Hero
}

public enum ShopTabIndex
{
    None,
    Gem,
    Gold
}

/// <summary>
/// default(LevelClearEventData) has gameplayMode Undefined, every id and floor at 0, and the
/// difficulty enum's zero value.
/// </summary>
public struct LevelClearEventData
{
    public GameplayModes gameplayMode;
    public int campaignID;
    public int dungeonID;
    public int floor;
    public CombatSystem.Core.DifficultType difficultType;
}

/// <summary>
/// A separate enum from GameplayModes, with its own members such as SURVIVAL and BOSS_RUSH. NONE is
/// 0 and the default.
/// </summary>
public enum TypeModeGame
{
    NONE,

    CAMPAIGN,

    ADVENTURE,

    PETO_RACE,

    SURVIVAL,

    GUILD_BOSS,

    WORLD_BOSS,

    BOSS_RUSH
}

public enum TypeColorRow
{
    WHITE,

    BROWN_CA9B63,

    BROWN_CA9B63_OPACITY,

    BROWN_CA9B63_OPACITY_LOW,
}

public enum TypeCharName
{
    FIRE_FOX,

    JACK,

    LUNA,

    LY,

    BUFENO,

    BUCK,

    NFT_FIRE_FOX,

    NFT_JACK,

    NFT_LUNA,

    NFT_LY,

    NFT_BUFENO,

    NFT_BUCK
}

/// <summary>
/// None is the last member (value 5), so default(TypeRarityNFT) is S, not None. A value meant to be
/// None has to be set explicitly.
/// </summary>
public enum TypeRarityNFT
{
    S,

    SS,

    SSR,

    SSR_PLUS,

    MEGA,

    None
}

public enum TrackingEventID
{
    ButtonClick,

    CustomEvent,

    Error,

    FindMatch,

    StartMatch,

    Notification,

    OpenApp,

    QuitApp,

    ScreenView,

    AirBridgeEvent,

    OnDeepLinkCallback
}

/// <summary>
/// Success is 0, so an unset HistoryStatus reads as Success rather than Waiting.
/// </summary>
public enum HistoryStatus
{
    Success,
    Waiting,
    Failed
}
