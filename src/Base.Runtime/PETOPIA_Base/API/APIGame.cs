/*
 * Maps game-server endpoints onto static methods that build a relative path or body and send it
 * through the shared API.APIGame instance. Typed calls go through Get<T> or Post<T>, which both
 * call Request<T> with the fixed "data" argument; calls returning a plain UniTask go through the
 * untyped Post, which awaits RequestJObject and drops its result. The overrides supply the base
 * class with BaseUrl and Authorization, and Authorization rebuilds itself from AccessToken on
 * every read. Most string ids pass through Q before entering a path or query, while ints and
 * lowercased bools go in directly. Apart from the two static event ids, no state is kept here.
 */
using BestHTTP;
using Cysharp.Threading.Tasks;
using LevelEditor.Content.Scriptable;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading;

/// Client of the game server. Its calls are static (callers write `APIGame.X(...)`); they send through the
/// shared instance `API.APIGame`, which holds the base address and the player's access token.
public class APIGame : API
{
    // Ids of the race and survival events shown now; set by BaseEventViewModel when the events are fetched.
    public static string RaceEvent = "";
    public static string SurvivalEvent = "";

    /// <summary>
    /// Re-read from config on every access and resolved for the configured environment, so a change
    /// of environment in config takes effect on the next read.
    /// </summary>
    protected override string BaseUrl => APIManager.Config.game.GetFinalUrl(APIManager.Config.Environment);
    /// <summary>
    /// Joins the configured prefix and the token with a colon, e.g. prefix "X" and token "abc" give
    /// "X:abc". Because AccessToken is read each time, a token refreshed mid-session is picked up
    /// by the next request without rebuilding anything.
    /// </summary>
    protected override string Authorization => APIManager.Config.game.authorizationHeader + ":" + AccessToken;

    // The player's access token: the one of this session, else the one saved at the last login.
    public static string AccessToken
    {
        get
        {
            // Before any login in this session tokenData is null and the ?. yields null; that case
            // and an empty token string both fall back to the token saved at the last login.
            string token = APIManager.Data.tokenData?.access_token;
            return string.IsNullOrEmpty(token) ? LoginSavedDataHerlper.GetSavedData().accessToken : token;
        }
    }

    /// <summary>
    /// GET wrapper with no body; the caller's token goes to Request&lt;T&gt; unchanged, and the
    /// default token is never cancelled.
    /// </summary>
    private static UniTask<T> Get<T>(string path, CancellationToken ct = default)
        => API.APIGame.Request<T>(path, "data", null, HTTPMethods.Get, ct);

    /// <summary>
    /// Typed POST wrapper; body may be null for endpoints that take none, as in PostOnlineGiftRoll
    /// or ClaimAllMail.
    /// </summary>
    private static UniTask<T> Post<T>(string path, Dictionary<string, object> body = null, CancellationToken ct = default)
        => API.APIGame.Request<T>(path, "data", body, HTTPMethods.Post, ct);

    /// <summary>
    /// The JObject is awaited, so an exception from the request still reaches the caller, and then
    /// discarded.
    /// </summary>
    private static async UniTask Post(string path, Dictionary<string, object> body = null, CancellationToken ct = default)
        => await API.APIGame.RequestJObject(path, body, HTTPMethods.Post, ct);

    /// <summary>
    /// Percent-encodes a value for a path segment or query value, e.g. "a b/c" becomes "a%20b%2Fc",
    /// so a slash inside an id cannot split the path. Convert.ToString turns a null object into an
    /// empty string and the ?? covers any remaining null, so EscapeDataString never gets null; a
    /// null id yields an empty segment such as "v1/user/".
    /// </summary>
    private static string Q(object value) => Uri.EscapeDataString(Convert.ToString(value) ?? "");

    #region Session / account
    /// <summary>
    /// None of the login, refresh or link calls stores the token or flag it returns; keeping the
    /// new token is up to the caller.
    /// </summary>
    public static UniTask<DataLoginToken> RefreshToken(string refreshToken)
        => Post<DataLoginToken>("v1/auth/refresh-token", CreatePostBodyData(("refresh_token", refreshToken)));

    public static UniTask<DataLoginToken> LoginAsGuest(string deviceId)
        => Post<DataLoginToken>("v1/auth/login-guest", CreatePostBodyData(("device_id", deviceId)));

    public static UniTask<DataLoginToken> LoginByMiraiID(string miraiAccessToken)
        => Post<DataLoginToken>("v1/auth/login-mirai", CreatePostBodyData(("token", miraiAccessToken)));

    public static UniTask<DataLoginToken> RegisterByMiraiId(string token)
        => Post<DataLoginToken>("v1/auth/register-mirai", CreatePostBodyData(("token", token)));

    public static UniTask<bool> CheckLinkedMiraiID(string token)
        => Post<bool>("v1/auth/check-linked-mirai", CreatePostBodyData(("token", token)));

    public static UniTask<bool> LinkGuestByMiraiID(string token, string deviceId)
        => Post<bool>("v1/auth/link-mirai", CreatePostBodyData(("token", token), ("device_id", deviceId)));

    public static UniTask<bool> DeleteAccount(string userId, string code)
        => Post<bool>("v1/user/delete", CreatePostBodyData(("user_id", userId), ("code", code)));

    public static UniTask<DataMyInfo> GetMyInfo(CancellationToken cancellationToken = default)
        => Get<DataMyInfo>("v1/user/me", cancellationToken);

    public static UniTask PostOpenGame() => Post("v1/user/open-game");

    /// <summary>
    /// The settings object is serialized to JSON text first and sent as a single string field, so
    /// the body carries a string holding JSON rather than a nested object.
    /// </summary>
    public static UniTask<DataMyInfo> PostUpdateGameData(GameSettingModel gameSetting)
        => Post<DataMyInfo>("v1/user/game-data", CreatePostBodyData(("game_data", JsonConvert.SerializeObject(gameSetting))));

    public static UniTask<DataMyInfo> PostUpdateAvatar(string heroId)
        => Post<DataMyInfo>("v1/user/avatar", CreatePostBodyData(("avatar_code", heroId)));

    public static UniTask<DataMyInfo> PostUpdateNickName(string nickName)
        => Post<DataMyInfo>("v1/user/nickname", CreatePostBodyData(("nickname", nickName)));

    public static UniTask PostUpdateAirbridgeId(string airBridgeId)
        => Post("v1/user/airbridge-id", CreatePostBodyData(("air_bridge_id", airBridgeId)));

    public static UniTask PostUpdateAirbridgeChannel(string airbridgeChannel)
        => Post("v1/user/airbridge-channel", CreatePostBodyData(("air_bridge_channel", airbridgeChannel)));

    public static UniTask PostUpdateIntroduction(string content)
        => Post("v1/user/introduction", CreatePostBodyData(("leaderboard_intro", content)));

    public static UniTask<SearchedUserData> GetUserInfoBasedId(string userId) => Get<SearchedUserData>($"v1/user/{Q(userId)}");

    public static UniTask<SearchedUserData> GetUserInfoBasedMiraiId(string miraiId) => Get<SearchedUserData>($"v1/user/mirai/{Q(miraiId)}");

    /// <summary>
    /// Ids are joined with commas before escaping, so the commas are encoded too; e.g. ["12","34"]
    /// gives mirai_ids=12%2C34. An empty sequence gives an empty mirai_ids value.
    /// </summary>
    public static UniTask<List<SearchedUserData>> SearchUserInfo(IEnumerable<string> miraiIds)
        => Get<List<SearchedUserData>>($"v1/user/search?mirai_ids={Q(string.Join(",", miraiIds))}");

    /// <summary>
    /// Int ids are formatted straight into the path without Q, here and in every other int path or
    /// query value in this class.
    /// </summary>
    public static UniTask<ListHeroDataModel> GetUserDetailInfo(int userId) => Get<ListHeroDataModel>($"v1/user/{userId}/heroes");

    public static UniTask<int> GetUtcTime() => Get<int>("v1/utc-time");

    public static UniTask<bool> CheckHealthy() => Get<bool>("v1/health");

    /// <summary>
    /// Copies the nine CheaterData fields one by one into body keys; a field added to CheaterData
    /// is not sent unless it is added here too.
    /// </summary>
    public static UniTask PostCheat(CheaterData cheater)
        => Post("v1/cheat", CreatePostBodyData(("user_id", cheater.user_id), ("key", cheater.key), ("item_id", cheater.item_id),
            ("item_value", cheater.item_value), ("item_rarity", cheater.item_rarity), ("equipment_id", cheater.equipment_id),
            ("equipment_value", cheater.equipment_value), ("equipment_rarity", cheater.equipment_rarity), ("hero_id", cheater.hero_id)));

    public static UniTask<List<GiftCodeData>> ClaimGiftCode(string code)
        => Post<List<GiftCodeData>>("v1/gift-code/claim", CreatePostBodyData(("code", code)));

    public static UniTask<ItemDetailData> GetItemDetailData(string itemId) => Get<ItemDetailData>($"v1/item/{Q(itemId)}");
    #endregion

    #region Heroes / equipment
    public static UniTask<HeroDataModel> GetHero(int id) => Get<HeroDataModel>($"v1/hero/{id}");

    /// <summary>
    /// skip is sent as offset; e.g. skip 20 and limit 10 request v1/hero?offset=20&amp;limit=10.
    /// Mail uses start/end and join requests use page/limit instead, so paging arguments do not
    /// carry over between endpoints.
    /// </summary>
    public static UniTask<ListHeroDataModel> GetUserListHeroes(int skip, int limit)
        => Get<ListHeroDataModel>($"v1/hero?offset={skip}&limit={limit}");

    public static UniTask<HeroDataModel> PostLevelUpHero(int heroId)
        => Post<HeroDataModel>("v1/hero/level-up", CreatePostBodyData(("hero_id", heroId)));

    public static UniTask<HeroDataModel> PostRarityUpHero(int heroId)
        => Post<HeroDataModel>("v1/hero/rarity-up", CreatePostBodyData(("hero_id", heroId)));

    /// <summary>
    /// shown goes into the body as a bool value, not as the lowercased text used for bools in query
    /// strings.
    /// </summary>
    public static UniTask<HeroDataModel> PostSelectHero(int heroId, bool shown)
        => Post<HeroDataModel>("v1/hero/select", CreatePostBodyData(("hero_id", heroId), ("shown", shown)));

    public static UniTask<ListEquipmentDataModel> GetUserListEquipment(int skip, int limit, CancellationToken cancellationToken = default)
        => Get<ListEquipmentDataModel>($"v1/equipment?offset={skip}&limit={limit}", cancellationToken);

    /// <summary>
    /// Equip and unequip return no model, so local hero or equipment state has to be updated by the
    /// caller or by a later fetch.
    /// </summary>
    public static UniTask PostEquipItem(int heroId, int equipmentId)
        => Post("v1/equipment/equip", CreatePostBodyData(("hero_id", heroId), ("equipment_id", equipmentId)));

    public static UniTask PostUnequipItem(int heroId, int equipmentId)
        => Post("v1/equipment/unequip", CreatePostBodyData(("hero_id", heroId), ("equipment_id", equipmentId)));

    public static UniTask<EquipmentDataModel> PostLevelUpEquipment(int equipmentId)
        => Post<EquipmentDataModel>("v1/equipment/level-up", CreatePostBodyData(("equipment_id", equipmentId)));

    /// <summary>
    /// burnIds is put into the body as a list value rather than joined into one string as
    /// SearchUserInfo does for its query.
    /// </summary>
    public static UniTask<EquipmentDataModel> PostRarityUpEquipment(int equipmentId, List<int> burnIds)
        => Post<EquipmentDataModel>("v1/equipment/rarity-up", CreatePostBodyData(("equipment_id", equipmentId), ("burn_ids", burnIds)));

    public static UniTask<ListExtractEquipDataModel> PostExtractItem(List<int> equipmentIds)
        => Post<ListExtractEquipDataModel>("v1/equipment/extract", CreatePostBodyData(("equipment_ids", equipmentIds)));

    public static UniTask PostUpdateEquipIsNew(int equipmentId, bool isNew)
        => Post("v1/equipment/is-new", CreatePostBodyData(("equipment_id", equipmentId), ("is_new", isNew)));

    public static UniTask<List<RerollConfigModel>> FetchRerollConfigs() => Get<List<RerollConfigModel>>("v1/reroll/configs");

    public static UniTask<bool> PostReroll(string configId) => Post<bool>("v1/reroll", CreatePostBodyData(("config_id", configId)));
    #endregion

    #region Campaign / dungeon / adventure
    public static UniTask<DungeonPlayDataModel> FetchDungeons(CancellationToken cancellationToken = default)
        => Get<DungeonPlayDataModel>("v1/dungeon", cancellationToken);

    public static UniTask<DungeonUserDataModel> FetchDungeonUserData() => Get<DungeonUserDataModel>("v1/dungeon/user-data");

    /// <summary>
    /// Dungeon, adventure and event starts all return DungeonGameModel, and the matching end calls
    /// each take an int game id as their first argument.
    /// </summary>
    public static UniTask<DungeonGameModel> PostStartGame(int dungeonId, int floor, CancellationToken cancellationToken = default)
        => Post<DungeonGameModel>("v1/game/start", CreatePostBodyData(("dungeon_id", dungeonId), ("floor", floor)), cancellationToken);

    /// <summary>
    /// The defeated-monster list goes into the body as a list value under "monster_defeated",
    /// beside the game id and highest floor.
    /// </summary>
    public static UniTask<DungeonGameModel> PostEndGame(int gameId, int highestFloor, List<MonsterDefeatExtraData> monsterDefeated,
        CancellationToken cancellationToken = default)
        => Post<DungeonGameModel>("v1/game/end", CreatePostBodyData(("game_id", gameId), ("highest_floor", highestFloor),
            ("monster_defeated", monsterDefeated)), cancellationToken);

    public static UniTask PostRevive() => Post("v1/game/revive");

    public static UniTask PostSweepDungeon(int dungeonId, int level, int count)
        => Post("v1/dungeon/sweep", CreatePostBodyData(("dungeon_id", dungeonId), ("level", level), ("count", count)));

    public static UniTask PostClaimDungeonFirstReward(int dungeonId)
        => Post("v1/dungeon/claim-first-reward", CreatePostBodyData(("dungeon_id", dungeonId)));

    public static UniTask<AdventureV2Model> FetctAdventureV2Challenge(CancellationToken cancellationToken = default)
        => Get<AdventureV2Model>("v1/adventure-v2/challenges", cancellationToken);

    public static UniTask<AdventureV2UserData> FetchAdventureV2UserData() => Get<AdventureV2UserData>("v1/adventure-v2/user-data");

    public static UniTask<DungeonGameModel> PostStartGameAdventureV2(string challengeId, int heroId)
        => Post<DungeonGameModel>("v1/adventure-v2/start", CreatePostBodyData(("challenge_id", challengeId), ("hero_id", heroId)));

    public static UniTask<AdventureV2EndgameModel> PostEndGameAdventureV2(int gameId, int heroId, int time, List<MonsterDefeatExtraData> monsterDefeated)
        => Post<AdventureV2EndgameModel>("v1/adventure-v2/end", CreatePostBodyData(("game_id", gameId), ("hero_id", heroId),
            ("time", time), ("monster_defeated", monsterDefeated)));

    public static UniTask<AdventureV2LeaderboardModel> GetAdventureV2RanksById(string challengeId)
        => Get<AdventureV2LeaderboardModel>($"v1/adventure-v2/ranks/{Q(challengeId)}");

    public static UniTask<AdventureV2Rank> GetAdventureV2UserRank(string challengeId)
        => Get<AdventureV2Rank>($"v1/adventure-v2/ranks/{Q(challengeId)}/me");

    public static UniTask<AdventureV2ClaimRewardModel> PostAdventureV2ClaimReward()
        => Post<AdventureV2ClaimRewardModel>("v1/adventure-v2/claim-reward");
    #endregion

    #region Events
    public static UniTask<List<BaseEventModel>> GetAllEvent(CancellationToken cancellationToken = default)
        => Get<List<BaseEventModel>>("v1/event", cancellationToken);

    public static UniTask<LeaderboardModel> GetEventLeaderboard(string eventId, CancellationToken cancellationToken = default)
        => Get<LeaderboardModel>($"v1/event/{Q(eventId)}/leaderboard", cancellationToken);

    /// <summary>
    /// Two similarly named claim calls exist: this one posts to v1/event/claim-reward and returns
    /// nothing, while PostClaimEventReward posts to the monster-defeat route and returns a Rank.
    /// </summary>
    public static UniTask PostClaimEventRaceReward(string eventId, CancellationToken cancellationToken = default)
        => Post("v1/event/claim-reward", CreatePostBodyData(("event_id", eventId)), cancellationToken);

    public static UniTask<DungeonGameModel> PostStartGameEvent(string eventId, int dungeonId, CancellationToken cancellationToken = default)
        => Post<DungeonGameModel>("v1/event/start", CreatePostBodyData(("event_id", eventId), ("dungeon_id", dungeonId)), cancellationToken);

    /// <summary>
    /// Unlike PostEndGame, the event end sends one DungeonEventData object under "data" in place of
    /// a defeated-monster list.
    /// </summary>
    public static UniTask<DungeonGameModel> PostEndGameEvent(int gameId, int highestFloor, DungeonEventData eventData,
        CancellationToken cancellationToken = default)
        => Post<DungeonGameModel>("v1/event/end", CreatePostBodyData(("game_id", gameId), ("highest_floor", highestFloor),
            ("data", eventData)), cancellationToken);

    public static UniTask<List<MonsterDefeatData>> ListEventMonsterDefeat() => Get<List<MonsterDefeatData>>("v1/monster-defeat");

    public static UniTask<LeaderboardModel> ListLeaderboardBasedEvent(string eventId)
        => Get<LeaderboardModel>($"v1/monster-defeat/{Q(eventId)}/leaderboard");

    public static UniTask<bool> RegisterMonsterDefeatEvent(string eventId)
        => Post<bool>("v1/monster-defeat/register", CreatePostBodyData(("event_id", eventId)));

    public static UniTask<Rank> PostClaimEventReward(string eventId)
        => Post<Rank>("v1/monster-defeat/claim-reward", CreatePostBodyData(("event_id", eventId)));

    public static UniTask<List<LunarEventData>> GetLunarEventData() => Get<List<LunarEventData>>("v1/lunar-event");

    public static UniTask<List<LunarCheckInData>> GetCheckInLunarVentData() => Get<List<LunarCheckInData>>("v1/lunar-event/check-in");

    public static UniTask<bool> CheckInLunarEvent(string eventId, int day)
        => Post<bool>("v1/lunar-event/check-in", CreatePostBodyData(("event_id", eventId), ("day", day)));

    public static UniTask<bool> BuyLunarEventItem(string eventId, string itemId)
        => Post<bool>("v1/lunar-event/buy", CreatePostBodyData(("event_id", eventId), ("item_id", itemId)));

    public static UniTask<List<MysticalShopData>> GetMysticalShop() => Get<List<MysticalShopData>>("v1/mystical-shop");

    public static UniTask<bool> BuyMysticalItem(string eventId, string itemId)
        => Post<bool>("v1/mystical-shop/buy", CreatePostBodyData(("event_id", eventId), ("item_id", itemId)));

    public static UniTask<OnlineGiftData> GetOnlineGiftData(CancellationToken cancellationToken = default)
        => Get<OnlineGiftData>("v1/online-gift", cancellationToken);

    public static UniTask<OnlineGiftRollResultData> PostOnlineGiftRoll() => Post<OnlineGiftRollResultData>("v1/online-gift/roll");

    public static UniTask<bool> PostEnableRoll() => Post<bool>("v1/online-gift/enable-roll");

    public static UniTask<DailyRewardData> GetDailyRewardData(CancellationToken cancellationToken = default)
        => Get<DailyRewardData>("v1/daily-reward", cancellationToken);

    public static UniTask<ClaimDailyRewardData> PostClaimDailyReward(int day, CancellationToken cancellationToken = default)
        => Post<ClaimDailyRewardData>("v1/daily-reward/claim", CreatePostBodyData(("day", day)), cancellationToken);
    #endregion

    #region Leaderboards
    public static UniTask<CampaignLeaderboardData> GetPersonalCampaignLeaderboardData() => Get<CampaignLeaderboardData>("v1/leaderboard/campaign");

    public static UniTask<HeroLeaderboardData> GetPersonalHeroLeaderboard() => Get<HeroLeaderboardData>("v1/leaderboard/hero");
    #endregion

    #region Guild
    public static UniTask<GameServerGuildInfo> GetGuildInfo(string miraiGuildId) => Get<GameServerGuildInfo>($"v1/guild/{Q(miraiGuildId)}");

    public static UniTask<GameServerGuildInfo> PostUpdateGuild(string guildId, string description, string symbol)
        => Post<GameServerGuildInfo>("v1/guild/update", CreatePostBodyData(("guild_id", guildId), ("description", description), ("guild_symbol", symbol)));

    /// <summary>
    /// bool.ToString gives "True" or "False", so the lowercase step is what puts "true" or "false"
    /// into the query.
    /// </summary>
    public static UniTask<List<GuildMemberModelData>> GetGuildMember(string guildId, bool isOfficePage)
        => Get<List<GuildMemberModelData>>($"v1/guild/{Q(guildId)}/members?is_office_page={isOfficePage.ToString().ToLowerInvariant()}");

    public static UniTask<GuildMemberInfo> GetGuildMemberInfo(string guildId, int memberId)
        => Get<GuildMemberInfo>($"v1/guild/{Q(guildId)}/members/{memberId}");

    public static UniTask<DonateResultData> PostDonateGuild(string guildId, string itemId, int amount)
        => Post<DonateResultData>("v1/guild/donate", CreatePostBodyData(("guild_id", guildId), ("item_id", itemId), ("amount", amount)));

    /// <summary>
    /// The reply is requested as object, so no specific model is bound to it.
    /// </summary>
    public static UniTask<object> PostUpgradeGuildLevel(string guildId)
        => Post<object>("v1/guild/upgrade-level", CreatePostBodyData(("guild_id", guildId)));

    public static UniTask<GuildBossData> GetGuildBosses(string guildId) => Get<GuildBossData>($"v1/guild/{Q(guildId)}/bosses");

    public static UniTask<GuildBossLeaderboardData> GetGuildBossLeaderboard(string guildId, int dungeonId)
        => Get<GuildBossLeaderboardData>($"v1/guild/{Q(guildId)}/bosses/{dungeonId}/leaderboard");

    public static UniTask<GuildGameConfigData> GetGuildGameConfig(string guildId) => Get<GuildGameConfigData>($"v1/guild/{Q(guildId)}/config");

    public static UniTask<List<GuildQuestData>> GetGuildQuestData(string guildId) => Get<List<GuildQuestData>>($"v1/guild/{Q(guildId)}/quests");

    public static UniTask PostClaimGuildQuest(string guildId, string questId)
        => Post("v1/guild/quests/claim", CreatePostBodyData(("guild_id", guildId), ("quest_id", questId)));

    public static UniTask<GuildNewBossGameData> PostNewGuildBoss(int dungeonId)
        => Post<GuildNewBossGameData>("v1/guild/boss/start", CreatePostBodyData(("dungeon_id", dungeonId)));

    public static UniTask<GuildEndGameBossData> PostEndGameGuildBoss(int gameId, int damage)
        => Post<GuildEndGameBossData>("v1/guild/boss/end", CreatePostBodyData(("game_id", gameId), ("damage", damage)));

    public static UniTask PostKickGuildMember(string guildId, int userId, string reason, CancellationToken cancellationToken = default)
        => Post("v1/guild/kick", CreatePostBodyData(("guild_id", guildId), ("user_id", userId), ("reason", reason)), cancellationToken);

    /// <summary>
    /// Join requests page by page number and limit, unlike the offset-based hero and equipment
    /// lists.
    /// </summary>
    public static UniTask<GuildJoinRequestData> GetGuildJoinRequests(string guildId, int page, int limit, CancellationToken cancellationToken = default)
        => Get<GuildJoinRequestData>($"v1/guild/{Q(guildId)}/join-requests?page={page}&limit={limit}", cancellationToken);

    public static UniTask PostApproveJoinRequest(string guildId, int memberId, CancellationToken cancellationToken = default)
        => Post("v1/guild/join-requests/approve", CreatePostBodyData(("guild_id", guildId), ("user_id", memberId)), cancellationToken);

    public static UniTask PostRejectJoinRequest(string guildId, int memberId, CancellationToken cancellationToken = default)
        => Post("v1/guild/join-requests/reject", CreatePostBodyData(("guild_id", guildId), ("user_id", memberId)), cancellationToken);

    public static UniTask<UserGuildJoinRequestStatus> GetuserGuildJoinRequestStatus(string guildId, CancellationToken cancellationToken = default)
        => Get<UserGuildJoinRequestStatus>($"v1/guild/{Q(guildId)}/join-requests/me", cancellationToken);

    public static UniTask<List<GuildSeasonDataModel>> GetListGuildSeason(string code)
        => Get<List<GuildSeasonDataModel>>($"v1/guild-season?code={Q(code)}");

    /// <summary>
    /// tab is escaped while seasonId, offset and limit are plain ints; e.g. tab "a b" gives
    /// tab=a%20b.
    /// </summary>
    public static UniTask<ActivityData> GetGuildLeaderboard(int seasonId, string tab, int offset, int limit)
        => Get<ActivityData>($"v1/guild-season/{seasonId}/leaderboard?tab={Q(tab)}&offset={offset}&limit={limit}");
    #endregion

    #region World boss
    public static UniTask<WorldBossListModel> GetListWorldBosses(string code, CancellationToken cancellationToken = default)
        => Get<WorldBossListModel>($"v1/world-boss?code={Q(code)}", cancellationToken);

    public static UniTask<WorldBossSeasonModel> GetWorldBossSeason(CancellationToken cancellationToken = default)
        => Get<WorldBossSeasonModel>("v1/world-boss/season", cancellationToken);

    /// <summary>
    /// The season code travels in the body here, whereas GetListWorldBosses puts its code in the
    /// query through Q.
    /// </summary>
    public static UniTask<WorldBossGameModel> PostNewWorldBossGame(string seasonCode, int bossId, CancellationToken cancellationToken = default)
        => Post<WorldBossGameModel>("v1/world-boss/start", CreatePostBodyData(("season_code", seasonCode), ("boss_id", bossId)), cancellationToken);

    public static UniTask<WorldBossGameModel> PostEndWorldBossGame(int gameId, int damage, int heroId, CancellationToken cancellationToken = default)
        => Post<WorldBossGameModel>("v1/world-boss/end", CreatePostBodyData(("game_id", gameId), ("damage", damage), ("hero_id", heroId)), cancellationToken);

    public static UniTask<WorldBossPersonalLeaderboardModel> GetWorldbossPersonalLeaderboard(int bossId, CancellationToken cancellationToken = default)
        => Get<WorldBossPersonalLeaderboardModel>($"v1/world-boss/{bossId}/leaderboard/personal", cancellationToken);

    public static UniTask<WorldBossGuildLeaderboardModel> GetWorldbossGuildLeaderboard(int bossId, CancellationToken cancellationToken = default)
        => Get<WorldBossGuildLeaderboardModel>($"v1/world-boss/{bossId}/leaderboard/guild", cancellationToken);

    public static UniTask<WorldBossPersonalRewardAPIModels.WorldBossPersonalRewardModel> GetWorldbossPersonalReward(int bossId,
        CancellationToken cancellationToken = default)
        => Get<WorldBossPersonalRewardAPIModels.WorldBossPersonalRewardModel>($"v1/world-boss/{bossId}/reward/personal", cancellationToken);

    public static UniTask<WorldBossGuildRewardAPIModels.WorldBossGuildRewardModel> GetWorldBossGuildReward(int bossId,
        CancellationToken cancellationToken = default)
        => Get<WorldBossGuildRewardAPIModels.WorldBossGuildRewardModel>($"v1/world-boss/{bossId}/reward/guild", cancellationToken);

    /// <summary>
    /// Personal and guild claims differ only in route; both send just the boss id and return
    /// nothing.
    /// </summary>
    public static UniTask ClaimPersonalWorldBossReward(int bossId, CancellationToken cancellationToken = default)
        => Post("v1/world-boss/reward/personal/claim", CreatePostBodyData(("boss_id", bossId)), cancellationToken);

    public static UniTask ClaimGuildWorldBossReward(int bossId, CancellationToken cancellationToken = default)
        => Post("v1/world-boss/reward/guild/claim", CreatePostBodyData(("boss_id", bossId)), cancellationToken);
    #endregion

    #region Shop / IAP
    public static UniTask<ShopListDataModel> GetShopList(CancellationToken cancellationToken = default)
        => Get<ShopListDataModel>("v1/shop", cancellationToken);

    /// <summary>
    /// Marked async because UniTask&lt;T&gt; is not covariant: awaiting the ShopBundleDataModel
    /// result is what lets it be returned as an IShopItemData.
    /// </summary>
    public static async UniTask<IShopItemData> GetShopInfo(string bundleId)
        => await Get<ShopBundleDataModel>($"v1/shop/{Q(bundleId)}");

    public static UniTask<ShopPurchaseDataModel> VerifyIAP(string receipt, string source, CancellationToken cancellationToken = default)
        => Post<ShopPurchaseDataModel>("v1/shop/verify-iap", CreatePostBodyData(("receipt", receipt), ("source", source)), cancellationToken);

    public static UniTask<ShopPurchaseDataModel> PurchaseNonIap(string bundleId, CancellationToken cancellationToken = default)
        => Post<ShopPurchaseDataModel>("v1/shop/buy", CreatePostBodyData(("bundle_id", bundleId)), cancellationToken);

    public static UniTask<ShopPurchaseDataModel> BuyTest(string bundleId, CancellationToken cancellationToken = default)
        => Post<ShopPurchaseDataModel>("v1/shop/buy-test", CreatePostBodyData(("bundle_id", bundleId)), cancellationToken);

    public static UniTask<List<OpenBoxReward>> PostOpenPost(string boxId, int amount)
        => Post<List<OpenBoxReward>>("v1/box/open", CreatePostBodyData(("box_id", boxId), ("amount", amount)));

    /// <summary>
    /// The whole uri is escaped as one query value, e.g. "a/b?x=1" becomes "a%2Fb%3Fx%3D1", so its
    /// own query characters cannot merge into this request's query.
    /// </summary>
    public static UniTask<MiraiShopData> RequestMiraiShopTokenUri(string uri) => Get<MiraiShopData>($"v1/shop/mirai-token-uri?uri={Q(uri)}");
    #endregion

    #region Mail
    public static UniTask<ListMailBoxModel> GetListMailBox(int start, int end, bool? seen, bool? newMail, CancellationToken cancellationToken = default)
    {
        // Optional flags are appended only when set; e.g. start 0, end 20, seen true and newMail
        // null give "v1/mail?start=0&end=20&seen=true".
        string path = $"v1/mail?start={start}&end={end}";
        if (seen.HasValue) path += "&seen=" + seen.Value.ToString().ToLowerInvariant();
        if (newMail.HasValue) path += "&new=" + newMail.Value.ToString().ToLowerInvariant();
        return Get<ListMailBoxModel>(path, cancellationToken);
    }

    public static UniTask<MailDetailModel> GetMailDetail(int mailId, CancellationToken cancellationToken = default)
        => Get<MailDetailModel>($"v1/mail/{mailId}", cancellationToken);

    public static UniTask<ClaimMailBoxRewardModel> PostClaimMailReward(int mailId, CancellationToken cancellationToken = default)
        => Post<ClaimMailBoxRewardModel>("v1/mail/claim", CreatePostBodyData(("mail_id", mailId)), cancellationToken);

    public static UniTask DeleteMail(int mailId, CancellationToken cancellationToken = default)
        => Post("v1/mail/delete", CreatePostBodyData(("mail_id", mailId)), cancellationToken);

    /// <summary>
    /// Null is passed for the body explicitly because the untyped Post takes body before the
    /// cancellation token.
    /// </summary>
    public static UniTask DeleteAllClaimedMail(CancellationToken cancellationToken = default) => Post("v1/mail/delete-claimed", null, cancellationToken);

    public static UniTask<List<MailDataModel>> ClaimAllMail(CancellationToken cancellationToken = default)
        => Post<List<MailDataModel>>("v1/mail/claim-all", null, cancellationToken);
    #endregion

    #region Referral
    public static UniTask InitMyReferralCode(string code) => Post("v1/referral/init-code", CreatePostBodyData(("code", code)));

    public static UniTask<List<ReferralQuestModel>> GetReferralQuestList() => Get<List<ReferralQuestModel>>("v1/referral/quests");

    public static UniTask<List<GiftCodeData>> ClaimReferralQuest(string questId)
        => Post<List<GiftCodeData>>("v1/referral/quests/claim", CreatePostBodyData(("quest_id", questId)));

    public static UniTask<bool> InputReferralCode(string code) => Post<bool>("v1/referral/input-code", CreatePostBodyData(("code", code)));

    /// <summary>
    /// Builds a URL string only and sends no request. The base address is concatenated rather than
    /// joined, so BaseUrl must end in "/"; e.g. a base ending in "/" and code "A B" give that base
    /// followed by "v1/referral/link?code=A%20B".
    /// </summary>
    public static string GetUriReferralLink(string code) => $"{API.APIGame.BaseUrl}v1/referral/link?code={Q(code)}";
    #endregion

    // The farm side game's status, updated around play sessions (see FarmStatusHelper).
    public static UniTask PostFarmStatus(string action) => Post($"v1/farm/{action}");
}
