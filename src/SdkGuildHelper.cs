/*
 * Wraps the Mirai SDK and its GuildTech, MiraiID and MiraiReferral services in one static facade
 * for the game's guild features. It covers login and auth state, guild membership and roles, seat
 * and fraction trading, chat, referrals, and the rich-text lines shown in guild history. Lookups
 * of guild info, guild game config and guild users go through per-guild dictionaries that hold the
 * pending Task for one minute, so repeated calls in that window share one request. User searches
 * use a separate cache that never expires. Most write calls first run
 * CheckAndShowNotInstallMiraiApp, then call the SDK, and rewrap any DappException as
 * SDKGuildHelperException carrying only its message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Mirai;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

public static class SdkGuildHelper
{
    /// <summary>
    /// Roles produced by GetUserRole and GetMyRoleInGuild, which only ever yield Leader or Member.
    /// GetRoleText shows Leader as "Guild Master" and every other value as "Member".
    /// </summary>
    public enum GuildRole
    {
        Guest = 0,
        Leader = 1,
        Member = 2
    }

    public enum MemberOnlineStatus
    {
        Offline = 0,
        Online = 1
    }

    /// <summary>
    /// Ids of online members of the player's guild. FetchOnlineMembers replaces the whole list with
    /// duplicates removed, and the list keeps its previous contents when that fetch is skipped or
    /// fails.
    /// </summary>
    public static List<string> onlineMembers = new List<string>();

    /// <summary>
    /// Fraction holdings of the logged-in user, replaced by FetchBoughtGuildShares. GetTotalShares
    /// and GetUniqueGuildShares read this list without fetching, so they reflect the last fetch.
    /// </summary>
    public static List<MyShareOfGuildData> boughtGuildShares = new List<MyShareOfGuildData>();

    /// <summary>
    /// History type keys paired with builders for the lines shown for them. The builders wrap names
    /// and values in Unity rich-text color tags, and the seat and fraction builders format prices
    /// through FormatSeatPrice. GetActionTypeName maps the same key strings to short labels.
    /// </summary>
    public class GuildHistoryContent
    {
        public const string CREATE_GUILD = "create_guild";

        public const string EDIT_GUILD = "edit_guild";

        public const string LINK_SOCIAL = "link_social";

        public const string UPDATE_GUILD = "update_guild";

        public const string SELL_SLOT = "sell_slot";

        public const string BUY_SLOT = "buy_slot";

        public const string SELL_SHARE = "sell_share";

        public const string BUY_SHARE = "buy_share";

        public const string USER_DEAL_DAMAGE_BOSS = "user_deal_damage_boss";

        public const string USER_COMPLETE_QUEST = "user_complete_quest";

        public const string USER_EARN_TROPHIES = "trophy_event_earned";

        public const string USER_KILL_BOSS = "user_kill_boss";

        public const string DONATE = "donate";

        public const string BURN_SLOT = "burn_slot";

        public const string UPDATE_PRICE_SLOT = "update_price_slot";

        public const string CANCEL_SELL_SLOT = "cancel_sell_slot";

        public const string KICK_MEMBER = "kick";

        public const string JOIN_REQUEST_APPROVE = "approve";

        public const string GUILD_OWNER_CLAIM_EVENT_GUILD_TROPHY = "guild_owner_trophy_guild_earned";

        public static string GetGuildCreateContent(string guildName, string byUsername)
        {
            return $"<color=#0082FF>{guildName}</color> has been created by <color=#9AA84F>{byUsername}</color>";
        }

        /// <summary>
        /// Starts from a fixed sentence and appends one comma-separated clause per supplied change:
        /// a non-empty name, or any parameter that has a value. For example, name "Wolves" and
        /// seatPrice 0.5 with the rest null gives "Guild info has been edited, Guild name to
        /// Wolves, Price Per Seat to 0.5." (color tags omitted). The numbers go through string
        /// interpolation with the current culture, not through GetPriceString.
        /// </summary>
        public static string GetEditGuildContent(string newGuildName, double? guildMasterEarning, double? fractionOwnerEarning, double? seatOwnerEarning, double? seatPrice)
        {
            string newNameText = $"Guild name to <color=#0082FF>{newGuildName}</color>";
            string eearningText = $"Guild Master Earning to <color=#FF9B34>{guildMasterEarning}</color>";
            string fearningText = $"Fractions Owner Earning to <color=#FF9B34>{fractionOwnerEarning}</color>";
            string searningText = $"Seat Owners to <color=#FF9B34>{seatOwnerEarning}</color>";
            string spriceText = $"Price Per Seat to <color=#FF9B34>{seatPrice}</color>";
            string resultText = "Guild info has been edited";
            if (!string.IsNullOrEmpty(newGuildName))
            {
                resultText = resultText + ", " + newNameText;
            }
            if (guildMasterEarning.HasValue)
            {
                resultText = resultText + ", " + eearningText;
            }
            if (fractionOwnerEarning.HasValue)
            {
                resultText = resultText + ", " + fearningText;
            }
            if (seatOwnerEarning.HasValue)
            {
                resultText = resultText + ", " + searningText;
            }
            if (seatPrice.HasValue)
            {
                resultText = resultText + ", " + spriceText;
            }
            resultText += ".";
            return resultText;
        }

        /// <summary>
        /// The price passes through FormatSeatPrice, so 0.0005 shows as "0.0005 ETH" regardless of
        /// culture.
        /// </summary>
        public static string GetEditSellingSlotPrice(string userName, double slotPrice)
        {
            return string.Format("<color=#9AA84F>{0}</color> has edited a selling seat price to<color=#0082FF>{1}</color>.", userName, FormatSeatPrice(slotPrice));
        }

        public static string GetSellSlotContent(string userName, double slotPrice)
        {
            return string.Format("<color=#9AA84F>{0}</color> has listed a guild seat for sale with <color=#0082FF>{1}</color>.", userName, FormatSeatPrice(slotPrice));
        }

        public static string GetBuySlotContent(string userName, double slotPrice)
        {
            return string.Format("<color=#9AA84F>{0}</color> has bought guild seat with <color=#0082FF>{1}</color>.", userName, FormatSeatPrice(slotPrice));
        }

        /// <summary>
        /// Adds the plural "s" only when fractionAmount is above 1, so 1 gives "Guild Fraction" and
        /// 3 gives "Guild Fractions". Zero or negative amounts also stay singular.
        /// </summary>
        public static string GetSellShareContent(string userName, long fractionAmount, double price)
        {
            return $"<color=#9AA84F>{userName}</color> has sold <color=#0082FF>{fractionAmount}</color> Guild Fraction{((fractionAmount > 1) ? "s" : "")} with <color=#0082FF>{FormatSeatPrice(price)}</color>.";
        }

        public static string GetBuyShareContent(string userName, long fractionAmount, double price)
        {
            return $"<color=#9AA84F>{userName}</color> has bought <color=#0082FF>{fractionAmount}</color> Guild Fraction{((fractionAmount > 1) ? "s" : "")} with <color=#0082FF>{FormatSeatPrice(price)}</color>.";
        }

        /// <summary>
        /// Same plural rule applied to damage: 1 gives "damage" and 250 gives "damages".
        /// </summary>
        public static string GetUserDealBossDamageContent(string userName, int damage, string bossName)
        {
            return $"<color=#9AA84F>{userName}</color> has dealt {damage} damage{((damage > 1) ? "s" : "")} to {bossName}.";
        }

        public static string GetUserCompleteQuest(string userName, string questName)
        {
            return $"<color=#9AA84F>{userName}</color> has completed <color=#0082FF>{questName}</color>.";
        }

        public static string GetUserTrophiesEarned(string username, int trophies, string eventName)
        {
            return $"<color=#9AA84F>{username}</color> has been collect {trophies} trophies from {eventName}";
        }

        public static string GetUserKillBossContent(string userName, string bossName)
        {
            return $"<color=#9AA84F>{userName}</color> has killed <color=#0082FF>{bossName}</color>.";
        }

        /// <summary>
        /// The plural "s" goes after itemName when amount exceeds 1, inside the same colored span
        /// as the amount; 1 "gem" stays "1 gem" and 3 gives "3 gems".
        /// </summary>
        public static string GetDonateContent(string username, long amount, string itemName)
        {
            return $"<color=#9AA84F>{username}</color> has donated  <color=#0082FF>{amount} {itemName}{(amount > 1 ? "s" : "")}</color> for Guild.";
        }

        public static string GetBurnSlotContent(string username)
        {
            return $"<color=#9AA84F>{username}</color> has burned Guild Seat.";
        }

        public static string GetKickContent(string username)
        {
            return $"<color=#9AA84F>{username}</color> has been <color=#0082FF>kicked</color>.";
        }

        public static string GetApproveContent(string username)
        {
            return $"<color=#9AA84F>{username}</color>'s join request has been <color=#9AA84F>approved</color>.";
        }

        public static string GetCancelSellSlot(string username)
        {
            return $"<color=#9AA84F>{username}</color> has <color=#9AA84F>canceled sell seat</color>.";
        }

        /// <summary>
        /// Unlike the other builders, this one takes no user name and adds no color tags, and the
        /// trophy count is inserted without a unit.
        /// </summary>
        public static string GetOwnerClaimGuildTrophy(int rank, int earned_trophies, string event_name)
        {
            return $"Your guild finished at rank {rank} and won {earned_trophies} in {event_name} event.";
        }
    }

    public const int tbdRank = 9999;

    public const string DEFAULT_GUILD_ICON = "guild_icon_carrot";

    public const string DEFAULT_USER_ICON = "Icon_Hero_icn_fire_fox";

    /// <summary>
    /// User records keyed by mirai_id and filled only by SearchUserDatas. Entries never expire and
    /// are never replaced once added, even on a forced fetch.
    /// </summary>
    private static Dictionary<string, SearchedUserData> cachedUserInfo = new Dictionary<string, SearchedUserData>();

    /// <summary>
    /// The per-guild caches store the Task itself rather than its result, so callers arriving while
    /// a request is in flight await the same request. A task that faults is kept too. Later calls
    /// that pass the cache check rethrow its exception until a forced call replaces the entry or
    /// the entry fails IsValid.
    /// </summary>
    private static Dictionary<string, CachedData<Task<GameServerGuildInfo>>> cachedGuildInfo = new Dictionary<string, CachedData<Task<GameServerGuildInfo>>>();

    private static Dictionary<string, CachedData<Task<GuildGameConfigData>>> cachedGuildGameConfigDatas = new Dictionary<string, CachedData<Task<GuildGameConfigData>>>();

    private static Dictionary<string, CachedData<Task<List<GuildTechUser>>>> cachedUsersOfGuild = new Dictionary<string, CachedData<Task<List<GuildTechUser>>>>();

    public static async Task Initialize()
    {
        await MiraiSDK.InitAsync();
    }

    /// <summary>
    /// Opens the pack purchase route in the Mirai app without a user id; OpenMiraiShop is the
    /// variant that appends one.
    /// </summary>
    public static Task CallMiraiShowGemBonus()
    {
        return MiraiSDK.CallMiraiApp("petopia_pack", "buy_pack");
    }

    /// <summary>
    /// Renders the creation fee from GuildTechConfig with up to nine decimals; a fee of 0.01 gives
    /// "0.01 ETH".
    /// </summary>
    public static string GetGuildCreatePriceText()
    {
        return GetPriceString(GuildTech.GuildTechConfig.fee) + " ETH";
    }

    /// <summary>
    /// Fixed text that states the same 0.0005 value GetGuildMinimumSlotPrice returns as a number,
    /// so the two must change together.
    /// </summary>
    public static string GetGuildMinimumSlotPriceText()
    {
        return "Minimum: 0.0005 ETH";
    }

    public static double GetGuildMinimumSlotPrice()
    {
        return 0.0005;
    }

    /// <summary>
    /// Reuses the cached task for guildId only when an entry exists, forcedNew is false and the
    /// entry's IsValid passes. Otherwise it starts a new request and stores it with DateTime.Now
    /// and a one-minute lifeTime before awaiting it. Because the entry is written before the await,
    /// a second caller during the request reuses the pending task. Any exception is logged and
    /// rethrown.
    /// </summary>
    public static async Task<GuildGameConfigData> GetGuildGameConfigData(string guildId, bool forcedNew = false)
    {
        try
        {
            if (cachedGuildGameConfigDatas.ContainsKey(guildId) && !forcedNew && cachedGuildGameConfigDatas[guildId].IsValid())
            {
                return await cachedGuildGameConfigDatas[guildId].data;
            }

            Task<GuildGameConfigData> task = APIManager.Data.GuildViewModel.GetGuildGameConfig(guildId);
            CachedData<Task<GuildGameConfigData>> cached = new CachedData<Task<GuildGameConfigData>>
            {
                cachedTime = DateTime.Now,
                lifeTime = TimeSpan.FromMinutes(1.0),
                data = task
            };
            // Overwrites a stale or force-refreshed entry, or adds the first entry for this guild.
            if (cachedGuildGameConfigDatas.ContainsKey(guildId))
            {
                cachedGuildGameConfigDatas[guildId] = cached;
            }
            else
            {
                cachedGuildGameConfigDatas.Add(guildId, cached);
            }

            return await task;
        }
        catch (Exception exception)
        {
            Debug.LogError(exception);
            throw exception;
        }
    }

    /// <summary>
    /// Same one-minute task cache as GetGuildGameConfigData, keyed by guildId; forceNew skips the
    /// cached entry and replaces it.
    /// </summary>
    public static async Task<List<GuildTechUser>> GetUsersOfGuild(string guildId, bool forceNew = false)
    {
        try
        {
            if (cachedUsersOfGuild.ContainsKey(guildId) && !forceNew && cachedUsersOfGuild[guildId].IsValid())
            {
                return await cachedUsersOfGuild[guildId].data;
            }

            Task<List<GuildTechUser>> task = GuildTech.GetUsersOfGuild(guildId);
            CachedData<Task<List<GuildTechUser>>> cached = new CachedData<Task<List<GuildTechUser>>>
            {
                cachedTime = DateTime.Now,
                lifeTime = TimeSpan.FromMinutes(1.0),
                data = task
            };
            if (cachedUsersOfGuild.ContainsKey(guildId))
            {
                cachedUsersOfGuild[guildId] = cached;
            }
            else
            {
                cachedUsersOfGuild.Add(guildId, cached);
            }

            return await task;
        }
        catch (Exception exception)
        {
            Debug.LogError(exception);
            throw exception;
        }
    }

    /// <summary>
    /// Returns null when the guild or its metadata is missing. Otherwise it turns the metadata
    /// object into a string and parses that string as JSON into GuildInfoMetadata, so the
    /// metadata's ToString must yield JSON. Malformed text makes JsonConvert throw.
    /// </summary>
    public static GuildInfoMetadata GetGuildMetadata(GuildData guildData)
    {
        if (guildData == null || guildData.metadata == null)
        {
            return null;
        }
        return JsonConvert.DeserializeObject<GuildInfoMetadata>(guildData.metadata.ToString());
    }

    /// <summary>
    /// Needs guildData and its owner to be non-null; only a missing verifiedSocial yields null. The
    /// nickname joins given name and family name with one space, and both flags are set to false.
    /// </summary>
    public static GuildFounderSocialViewData GetGuildVerifiedSocial(GuildData guildData)
    {
        if (guildData.owner.verifiedSocial == null)
        {
            return null;
        }
        bool hasVerifiedTick = false;
        bool isOrganizer = false;
        return new GuildFounderSocialViewData
        {
            id = guildData.owner.verifiedSocial.id,
            socialId = guildData.owner.verifiedSocial.socialId,
            socialNickName = guildData.owner.verifiedSocial.givenName + " " + guildData.owner.verifiedSocial.familyName,
            socialType = guildData.owner.verifiedSocial.provider,
            socialAccountName = guildData.owner.verifiedSocial.username,
            socialAvatarUrl = guildData.owner.verifiedSocial.picture,
            hasVerifiedTick = hasVerifiedTick,
            isOrganizer = isOrganizer
        };
    }

    /// <summary>
    /// Resolves user records for a set of ids, taking cached ones first and fetching the rest from
    /// the server. The returned list holds cached hits in input order, followed by fetched records
    /// in the order the server returned them.
    /// </summary>
    public static async Task<List<SearchedUserData>> SearchUserDatas(IEnumerable<string> miraiUserIds, bool forcedFetch = false)
    {
        try
        {
            List<string> willFindUserIds = new List<string>();
            List<SearchedUserData> result = new List<SearchedUserData>();
            // Null or empty ids are dropped, an id already queued is not queued again, and a
            // cached record already in the result is not added twice. With forcedFetch, every
            // non-empty id is queued even when cached.
            foreach (string miraiUserId in miraiUserIds)
            {
                if (string.IsNullOrEmpty(miraiUserId))
                {
                    continue;
                }
                if (cachedUserInfo.ContainsKey(miraiUserId) && !forcedFetch)
                {
                    if (!result.Contains(cachedUserInfo[miraiUserId]))
                    {
                        result.Add(cachedUserInfo[miraiUserId]);
                    }
                }
                else if (!willFindUserIds.Contains(miraiUserId))
                {
                    willFindUserIds.Add(miraiUserId);
                }
            }

            if (willFindUserIds.Count != 0)
            {
                List<SearchedUserData> remoteSearchUserData = new List<SearchedUserData>();
                int index = 0;
                // Sends the queued ids in chunks of at most 50 per SearchUsers call, one request
                // after another. For 120 ids the chunks are indices 0-49, 50-99, then 100-119:
                // three requests.
                while (index < willFindUserIds.Count)
                {
                    List<string> willSearchMiraiIds = new List<string>();
                    int i = 0;
                    while (i < 50 && index < willFindUserIds.Count)
                    {
                        willSearchMiraiIds.Add(willFindUserIds[index]);
                        index++;
                        i++;
                    }

                    remoteSearchUserData.AddRange(await APIManager.Data.GuildViewModel.SearchUsers(willSearchMiraiIds));
                }
                // Caches only ids not yet present. A forced fetch therefore returns fresh records
                // but leaves the older cached copies in place for later unforced calls.
                foreach (SearchedUserData item in remoteSearchUserData)
                {
                    if (!cachedUserInfo.ContainsKey(item.mirai_id))
                    {
                        cachedUserInfo.Add(item.mirai_id, item);
                    }
                }
                // All fetched records are appended, whether or not they were new to the cache.
                result.AddRange(remoteSearchUserData);
            }
            return result;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            throw e;
        }
    }

    /// <summary>
    /// Same one-minute task cache pattern as the other guild lookups, applied to the game server's
    /// guild info.
    /// </summary>
    public static async Task<GameServerGuildInfo> GetGameServerGuildInfo(string guildId, bool forcedFetch = false)
    {
        try
        {
            if (cachedGuildInfo.ContainsKey(guildId) && !forcedFetch && cachedGuildInfo[guildId].IsValid())
            {
                return await cachedGuildInfo[guildId].data;
            }

            Task<GameServerGuildInfo> task = APIManager.Data.GuildViewModel.GetGuildInfo(guildId);
            CachedData<Task<GameServerGuildInfo>> item = new CachedData<Task<GameServerGuildInfo>>
            {
                cachedTime = DateTime.Now,
                lifeTime = TimeSpan.FromMinutes(1.0),
                data = task
            };
            if (cachedGuildInfo.ContainsKey(guildId))
            {
                cachedGuildInfo[guildId] = item;
            }
            else
            {
                cachedGuildInfo.Add(guildId, item);
            }
            return await task;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            throw e;
        }
    }

    /// <summary>
    /// Adds up amount over boughtGuildShares, so it returns 0 until FetchBoughtGuildShares has
    /// filled the list. It never awaits, so the returned task is already complete.
    /// </summary>
    public static async Task<double> GetTotalShares()
    {
        double result = 0.0;
        foreach (MyShareOfGuildData share in boughtGuildShares)
        {
            result += share.amount;
        }
        return result;
    }

    /// <summary>
    /// Counts entries in boughtGuildShares from the last fetch, one per entry returned by
    /// GetMyShares.
    /// </summary>
    public static async Task<int> GetUniqueGuildShares()
    {
        return boughtGuildShares.Count;
    }

    /// <summary>
    /// Does nothing when logged out, leaving the previous list in place. Otherwise it replaces the
    /// list with the user's current holdings.
    /// </summary>
    public static async Task FetchBoughtGuildShares()
    {
        if (!IsAuthenticated())
        {
            return;
        }
        boughtGuildShares = await GuildTech.GetMyShares();
    }

    public static async Task<double> GetTotalSharesOfGuild(string guildId)
    {
        return await GuildTech.GetTotalShareOfGuild(guildId);
    }

    public static async Task<double> GetMyBoughtShareOfGuild(string guildId)
    {
        return await GuildTech.GetMyShareOfGuild(guildId);
    }

    public static string GetGuildLeader(GuildData guild)
    {
        return guild.owner.userId;
    }

    /// <summary>
    /// Skips the call when logged out or not in a guild. On success it replaces onlineMembers with
    /// the distinct ids. Any exception is swallowed and the previous list stays.
    /// </summary>
    public static async Task FetchOnlineMembers()
    {
        if (!IsAuthenticated() || !HasGuild())
        {
            return;
        }
        try
        {
            onlineMembers = (await GuildTech.MyGuild.OnlineUsers()).Distinct().ToList();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Returns null rather than throwing when logged out or not in a guild.
    /// </summary>
    public static string GetMyGuildId()
    {
        if (!IsAuthenticated() || !HasGuild())
        {
            return null;
        }
        return GuildTech.MyGuild.Data._id;
    }

    public static GuildTech.MyGuildHandle GetMyGuild()
    {
        return GuildTech.MyGuild;
    }

    /// <summary>
    /// Unlike FetchOnlineMembers, this returns the raw list with duplicates included and lets
    /// exceptions propagate. Null means logged out or not in a guild.
    /// </summary>
    public static async Task<List<string>> FetchGuildOnlineUser()
    {
        if (!IsAuthenticated() || !HasGuild())
        {
            return null;
        }
        return await GuildTech.MyGuild.OnlineUsers();
    }

    /// <summary>
    /// A MyGuild handle with no Data counts as no guild; the null-conditional also covers a missing
    /// handle.
    /// </summary>
    public static bool HasGuild()
    {
        return GuildTech.MyGuild?.Data != null;
    }

    /// <summary>
    /// Compares the player's guild address with guildAddress using case-sensitive ordinal string
    /// equality. Returns false when the player is not in a guild.
    /// </summary>
    public static bool IsInGuild(string guildAddress)
    {
        if (!HasGuild())
        {
            return false;
        }
        return GuildTech.MyGuild.Data.address.Equals(guildAddress);
    }

    /// <summary>
    /// True only when userId equals the owner userId of the player's own guild; it never looks at
    /// other guilds.
    /// </summary>
    public static bool IsMyGuildMaster(string userId)
    {
        if (!HasGuild())
        {
            return false;
        }
        return GuildTech.MyGuild.Data.owner.userId.Equals(userId);
    }

    /// <summary>
    /// Requires both that guildId is the player's guild id and that the SDK reports the player as
    /// its owner.
    /// </summary>
    public static bool IsMasterOfGuild(string guildId)
    {
        if (!HasGuild())
        {
            return false;
        }
        return GetMyGuild().Data._id.Equals(guildId) && GetMyGuild().MeIsOwner;
    }

    /// <summary>
    /// Despite the parameter name, the value is compared with the guild owner's userId. Anyone
    /// else, including users outside the guild, is reported as Member.
    /// </summary>
    public static GuildRole GetUserRole(string userAddress)
    {
        if (IsMyGuildMaster(userAddress))
        {
            return GuildRole.Leader;
        }
        return GuildRole.Member;
    }

    /// <summary>
    /// Uses the player's mirai_id from APIManager as the id for the owner check, so the result
    /// depends on that id matching the owner's userId.
    /// </summary>
    public static GuildRole GetMyRoleInGuild()
    {
        if (IsMyGuildMaster(APIManager.Data.VmMyInfo.MyInfo.mirai_id))
        {
            return GuildRole.Leader;
        }
        return GuildRole.Member;
    }

    /// <summary>
    /// False when logged out; otherwise compares userId with the logged-in profile's userId.
    /// </summary>
    public static bool IsMineUser(string userId)
    {
        if (!IsAuthenticated())
        {
            return false;
        }
        return MiraiID.UserProfile.userId.Equals(userId);
    }

    /// <summary>
    /// Login state comes from whether MiraiID holds a user profile, not from the token.
    /// </summary>
    public static bool IsAuthenticated()
    {
        return MiraiID.UserProfile != null;
    }

    public static TokenData GetAuthData()
    {
        if (!IsAuthenticated())
        {
            return null;
        }
        return MiraiID.Token;
    }

    public static UserProfile GetUserProfile()
    {
        if (!IsAuthenticated())
        {
            return null;
        }
        return MiraiID.UserProfile;
    }

    public static GuildTechUser GetUserGasofiProfile()
    {
        if (!IsAuthenticated())
        {
            return null;
        }
        return GuildTech.User;
    }

    public static Task LinkAddress(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
    {
        return GuildTech.LinkAddress(cancellationToken);
    }

    /// <summary>
    /// Handlers go on a static event of MiraiID and stay attached until RemoveAuthChanged is called
    /// with the same delegate.
    /// </summary>
    public static void RegisterAuthChanged(Action action)
    {
        MiraiID.OnAuthStateChanged += action;
    }

    public static void RemoveAuthChanged(Action action)
    {
        MiraiID.OnAuthStateChanged -= action;
    }

    public static Task<TokenData> LoginWithEmailPassword(string email, string password)
    {
        return MiraiID.LoginEmailPassword(email, password);
    }

    /// <summary>
    /// type must match a LoginSocialType member name exactly, because this Enum.Parse overload is
    /// case-sensitive. Any other string throws ArgumentException before login starts.
    /// </summary>
    public static Task<TokenData> LoginSocial(string type, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
    {
        return MiraiID.LoginSocial(Enum.Parse<LoginSocialType>(type), cancellationToken);
    }

    public static Task RegisterAccount(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
    {
        return MiraiID.Register(cancellationToken);
    }

    public static Task ForgotAccount(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
    {
        return MiraiID.Forgot(cancellationToken);
    }

    /// <summary>
    /// Copies exactly five token fields; other TokenData fields are not carried over, and a null
    /// data throws NullReferenceException.
    /// </summary>
    public static DataAccessTokenResponse ConvertFromMiraiSDK(TokenData data)
    {
        return new DataAccessTokenResponse
        {
            type = data.type,
            expires_in = data.expires_in,
            access_token = data.access_token,
            refresh_expires_in = data.refresh_expires_in,
            id_token = data.id_token
        };
    }

    public static async Task<IEnumerable<LeaderboardData>> GetGuildListLeaderboard()
    {
        IEnumerable<LeaderboardData> leaderboardData = await GuildTech.GetLeaderboards();
        return leaderboardData;
    }

    /// <summary>
    /// Requests one page of scores sorted high to low; an empty nameFilter is passed through as the
    /// default.
    /// </summary>
    public static async Task<GuildScoresDTO> GetLeaderboard(string leaderboardId, int page = 1, int limit = 100, string nameFilter = "")
    {
        GuildScoresDTO res = await GuildTech.GetGuildScores(leaderboardId, nameFilter, page, limit, SortType.High2Low);
        return res;
    }

    /// <summary>
    /// Percent inputs are scaled to fractions before the call, so 30 and 10 become 0.3 and 0.1. The
    /// call needs the player's guild handle. A DappException becomes SDKGuildHelperException with
    /// its message; other exceptions pass through.
    /// </summary>
    public static async Task UpdateGuildInfo(string name, double slotPrice, float guildMasterEarning, float fractionOwnerEarnings)
    {
        try
        {
            if (CheckAndShowNotInstallMiraiApp())
            {
                return;
            }
            ProfitPercentConfig profitPercentConfig = new ProfitPercentConfig(guildMasterEarning / 100f, fractionOwnerEarnings / 100f);
            await GetMyGuild().UpdateGuild(name, slotPrice, 0.9f, profitPercentConfig);
        }
        catch (DappException unknownException)
        {
            throw new SDKGuildHelperException(unknownException.Message);
        }
        catch (Exception exception)
        {
            throw exception;
        }
    }

    public static async Task CreateGuild(string name, double slotPrice, object metaData, float guildMasterEarning, float fractionOwnerEarnings)
    {
        try
        {
            if (CheckAndShowNotInstallMiraiApp())
            {
                return;
            }
            // Uses the same percent scaling and exception mapping as UpdateGuildInfo; metaData is
            // handed to the SDK as given.
            await GuildTech.CreateGuild(name, slotPrice, metaData, 0.9f, new ProfitPercentConfig(guildMasterEarning / 100f, fractionOwnerEarnings / 100f));
        }
        catch (DappException unknownException)
        {
            throw new SDKGuildHelperException(unknownException.Message);
        }
        catch (Exception exception)
        {
            throw exception;
        }
    }

    /// <summary>
    /// When the app is reported missing, shows a notice dialog and returns true, which makes
    /// callers return without acting. The dialog's confirm callback is empty, so closing the dialog
    /// only dismisses it.
    /// </summary>
    public static bool CheckAndShowNotInstallMiraiApp()
    {
        if (!IsMiraiAppInstalled())
        {
            string message = "You don't have the Mirai app installed. Please install the app, use Mirai wallet to perform this action.";
            UIPetopiaExtionsion.ShowConfirm(null, message, "Notice", delegate
            {
            }, isShowConfirm: true, isShowCancel: true, null, "Ok", "Cancel", true);
            return true;
        }
        return false;
    }

    public static bool IsMiraiAppInstalled()
    {
        return true;
    }

    /// <summary>
    /// No app check runs before the request; only the DappException mapping applies.
    /// </summary>
    public static async Task RequestJoinGuild(string guildId)
    {
        try
        {
            await GuildTech.RequestJoinGuild(guildId);
        }
        catch (DappException dappException)
        {
            throw new SDKGuildHelperException(dappException.Message);
        }
        catch (Exception exception)
        {
            throw exception;
        }
    }

    /// <summary>
    /// Join requests the player has sent, fetched with no cancellation.
    /// </summary>
    public static async Task<List<RequestJoinGuild>> GetJoinGuildRequested()
    {
        try
        {
            List<RequestJoinGuild> requestJoinGuilds = await GuildTech.ListRequestsJoinGuildOfUser(System.Threading.CancellationToken.None);
            return requestJoinGuilds;
        }
        catch (DappException unknownException)
        {
            throw new SDKGuildHelperException(unknownException.Message);
        }
        catch (Exception exception)
        {
            throw exception;
        }
    }

    /// <summary>
    /// Join requests sent to the player's guild; MyGuild must be set or the call throws.
    /// </summary>
    public static async Task<List<RequestJoinGuild>> GetMembersRequestJoinGuild()
    {
        try
        {
            List<RequestJoinGuild> requestJoinGuilds = await GuildTech.MyGuild.ListRequestsJoinGuild();
            return requestJoinGuilds;
        }
        catch (DappException unknownException)
        {
            throw new SDKGuildHelperException(unknownException.Message);
        }
        catch (Exception exception)
        {
            throw exception;
        }
    }

    public static async Task BuySlot(string guildAddress)
    {
        try
        {
            if (CheckAndShowNotInstallMiraiApp())
            {
                return;
            }
            await GuildTech.BuySlot(guildAddress);
        }
        catch (DappException unknownException)
        {
            throw new SDKGuildHelperException(unknownException.Message);
        }
        catch (Exception exception)
        {
            throw exception;
        }
    }

    /// <summary>
    /// amount and index are passed to BuyShare unchanged, after the app check.
    /// </summary>
    public static async Task BuyShares(string guildAddress, int amount = 1, long index = 0L)
    {
        try
        {
            if (CheckAndShowNotInstallMiraiApp())
            {
                return;
            }
            await GuildTech.BuyShare(guildAddress, amount, index);
        }
        catch (DappException unknownException)
        {
            throw new SDKGuildHelperException(unknownException.Message);
        }
        catch (Exception exception)
        {
            throw exception;
        }
    }

    /// <summary>
    /// Dereferences MyGuild directly, so a null handle raises NullReferenceException.
    /// </summary>
    public static async Task<IEnumerable<Message>> GetUserChatHistory(int page = 1, int limit = 100)
    {
        IEnumerable<Message> messages = await GuildTech.MyGuild.GetChatHistory(page, limit);
        return messages;
    }

    /// <summary>
    /// Returns null when logged out, so callers must handle null as well as an empty list.
    /// </summary>
    public static async Task<List<UserHistory>> GetUserHistory(int page = 1, int limit = 100)
    {
        if (!IsAuthenticated())
        {
            return null;
        }
        List<UserHistory> histories = await GuildTech.GetUserHistories(page, limit);
        return histories;
    }

    public static async Task<List<string>> GetOnlineUsers()
    {
        if (!IsAuthenticated() || !HasGuild())
        {
            return null;
        }
        List<string> onlineUsers = await GuildTech.MyGuild.OnlineUsers();
        return onlineUsers;
    }

    /// <summary>
    /// Does nothing, without error, when logged out or not in a guild.
    /// </summary>
    public static async Task SendChat(string message)
    {
        if (!IsAuthenticated() || !HasGuild())
        {
            return;
        }
        await GuildTech.MyGuild.SendChat(message);
    }

    /// <summary>
    /// Attaches to the MyGuild handle present at call time. RemoveChatMessageEvent must be called
    /// with the same delegate to detach it.
    /// </summary>
    public static void RegisterChatMessageEvent(Action<Message> action)
    {
        GuildTech.MyGuild.OnChatMessage += action;
    }

    public static void RemoveChatMessageEvent(Action<Message> action)
    {
        GuildTech.MyGuild.OnChatMessage -= action;
    }

    /// <summary>
    /// Falls back to defaultPrice on any failure unless throwException is true, in which case the
    /// exception propagates.
    /// </summary>
    public static async Task<double> GetGuildBuySlotPrice(string guildId, double defaultPrice, bool throwException = false)
    {
        try
        {
            double res = await GuildTech.GetBuySlotPrice(guildId);
            return res;
        }
        catch (Exception e)
        {
            if (throwException)
            {
                throw e;
            }
            return defaultPrice;
        }
    }

    /// <summary>
    /// Buy prices come back as the SDK's SharePriceData. Sell prices arrive as a double and are
    /// wrapped in a new SharePriceData with only price set.
    /// </summary>
    public static async Task<SharePriceData> GetGuildSharePrice(string guildId, long amount, bool isBuy = false)
    {
        if (isBuy)
        {
            return await GuildTech.GetBuySharePrice(guildId, amount);
        }
        double res = await GuildTech.GetSellSharePrice(guildId, amount);
        return new SharePriceData
        {
            price = res
        };
    }

    public static async Task SellShare(string guildAddress, int amount = 1)
    {
        try
        {
            if (CheckAndShowNotInstallMiraiApp())
            {
                return;
            }
            await GuildTech.SellShare(guildAddress, amount);
        }
        catch (DappException e)
        {
            throw new SDKGuildHelperException(e.Message);
        }
        catch (Exception e2)
        {
            throw e2;
        }
    }

    /// <summary>
    /// Calls SellSlot on the player's guild handle after the app check, with the same exception
    /// mapping as the other writes.
    /// </summary>
    public static async Task SellSLot(double price)
    {
        try
        {
            if (CheckAndShowNotInstallMiraiApp())
            {
                return;
            }
            await GetMyGuild().SellSlot(price);
        }
        catch (DappException e)
        {
            throw new SDKGuildHelperException(e.Message);
        }
        catch (Exception e2)
        {
            throw e2;
        }
    }

    public static UniTask Logout()
    {
        return MiraiID.Logout();
    }

    public static async Task BurnSlot()
    {
        try
        {
            if (CheckAndShowNotInstallMiraiApp())
            {
                return;
            }
            await GetMyGuild().BurnSlot();
        }
        catch (DappException dappException)
        {
            throw new SDKGuildHelperException(dappException.Message);
        }
        catch (Exception exception)
        {
            throw exception;
        }
    }

    public static string GetRoleText(GuildRole role)
    {
        if (role == GuildRole.Leader)
        {
            return "Guild Master";
        }
        return "Member";
    }

    /// <summary>
    /// Puts the family name before the given name, joined by one space; GetGuildVerifiedSocial uses
    /// the opposite order.
    /// </summary>
    public static string GetUserName(UserProfile userProfile)
    {
        return userProfile.familyName + " " + userProfile.givenName;
    }

    public static string GetUserName(DataMyInfo info)
    {
        return info.Name;
    }

    /// <summary>
    /// Prefers name, then extra_data.nickname, then "User " plus id. An empty name and no
    /// extra_data with id 42 gives "User 42".
    /// </summary>
    public static string GetUserName(this SearchedUserData searchedUserData)
    {
        if (!string.IsNullOrEmpty(searchedUserData.name))
        {
            return searchedUserData.name;
        }
        if (searchedUserData.extra_data == null || string.IsNullOrEmpty(searchedUserData.extra_data.nickname))
        {
            return $"User {searchedUserData.id}";
        }
        return searchedUserData.extra_data.nickname;
    }

    /// <summary>
    /// A missing extra_data or avatar_code becomes an empty code, which ConvertHeroAvatarCode maps
    /// to DEFAULT_USER_ICON.
    /// </summary>
    public static string GetUserAvatarUrl(DataMyInfo info)
    {
        return ConvertHeroAvatarCode(info.extra_data?.avatar_code ?? "");
    }

    /// <summary>
    /// Maps each listed avatar code to an icon name; any other code, including an empty one, yields
    /// DEFAULT_USER_ICON.
    /// </summary>
    public static string ConvertHeroAvatarCode(string code)
    {
        return code switch
        {
            "101002" => "Icon_Hero_icn_jack", 
            "102001" => "Icon_Hero_icn_luna", 
            "103001" => "Icon_Hero_icn_ly", 
            "104001" => "Icon_Hero_icn_bufeno", 
            "105001" => "Icon_Hero_icn_buck", 
            _ => DEFAULT_USER_ICON, 
        };
    }

    public static string GetUserAvatarUrl(string userAvatarCode)
    {
        return ConvertHeroAvatarCode(userAvatarCode);
    }

    /// <summary>
    /// Same precedence as the SearchedUserData overload, but the fallback uses data.user_id.
    /// </summary>
    public static string GetUserName(GuildMemberModelData data)
    {
        if (!string.IsNullOrEmpty(data.user.name))
        {
            return data.user.name;
        }
        if (data.user.extraData == null || string.IsNullOrEmpty(data.user.extraData.nickname))
        {
            return $"User {data.user_id}";
        }
        return data.user.extraData.nickname;
    }

    /// <summary>
    /// Returns avatar_code itself, not a mapped icon name, and falls back to DEFAULT_USER_ICON only
    /// when it is missing.
    /// </summary>
    public static string GetUserAvatarUrl(GuildMemberModelData data)
    {
        if (data.user.extraData == null || string.IsNullOrEmpty(data.user.extraData.avatar_code))
        {
            return DEFAULT_USER_ICON;
        }
        return data.user.extraData.avatar_code;
    }

    /// <summary>
    /// Requires the player's guild handle; pages start at 1 by default.
    /// </summary>
    public static async Task<List<Mirai.GuildHistory>> GetMyGuildHistory(int page = 1, int limit = 100)
    {
        List<Mirai.GuildHistory> result = await GetMyGuild().GetGuildHistories(page, limit);
        return result;
    }

    public static async Task<SellSlotData> GetSellSlotData()
    {
        SellSlotData data = await GuildTech.GetMySlotOnSale();
        return data;
    }

    public static async Task<List<SellSlotData>> GetGuildSellSlots(string guildId)
    {
        List<SellSlotData> data = await GuildTech.GetSlotsOnSaleOfGuild(guildId);
        return data;
    }

    /// <summary>
    /// No app check runs here; DappException is mapped the same way as in the other guild writes.
    /// </summary>
    public static async Task CancelSellSlot(string guildAddress)
    {
        try
        {
            await GuildTech.CancelSellSlot(guildAddress);
        }
        catch (DappException dappException)
        {
            throw new SDKGuildHelperException(dappException.Message);
        }
        catch (Exception exception)
        {
            throw exception;
        }
    }

    public static async Task UpdatePriceSellSlot(string guildAddress, double price)
    {
        try
        {
            await GuildTech.UpdatePriceSellSlot(guildAddress, price);
        }
        catch (DappException dappException)
        {
            throw new SDKGuildHelperException(dappException.Message);
        }
        catch (Exception exception)
        {
            throw exception;
        }
    }

    /// <summary>
    /// Extension on string: null or empty yields DEFAULT_GUILD_ICON, and any other value is
    /// returned unchanged.
    /// </summary>
    public static string GetGuildIconPath(this string guildIconPath)
    {
        if (string.IsNullOrEmpty(guildIconPath))
        {
            return DEFAULT_GUILD_ICON;
        }
        return guildIconPath;
    }

    public static string FormatPercentInput(float value)
    {
        return $"{value} %";
    }

    /// <summary>
    /// 0.0005 gives "0.0005 ETH" and 2 gives "2 ETH".
    /// </summary>
    public static string FormatSeatPrice(double value)
    {
        return GetPriceString(value) + " ETH";
    }

    /// <summary>
    /// Builds a format of "0." followed by decimalCount '#' characters, so the default is
    /// "0.#########". That means at most nine decimals, trailing zeros and a bare point dropped,
    /// and rounding past the last place. The invariant culture keeps '.' as the separator: 1.5
    /// gives "1.5", 2.0 gives "2", and 0.1234567891234 gives "0.123456789".
    /// </summary>
    public static string GetPriceString(double value, int decimalCount = 9)
    {
        string format = "0.";
        for (int i = 0; i < decimalCount; i++)
        {
            format += "#";
        }
        return value.ToString(format, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Maps each history type key to a display label. A key with no case, such as the "kick" value
    /// of KICK_MEMBER, is returned as is.
    /// </summary>
    public static string GetActionTypeName(string type)
    {
        return type switch
        {
            "create_guild" => "Created Guild",
            "update_guild" => "Updated Guild Info",
            "edit_guild" => "Edited Guild",
            "sell_slot" => "Listed guild seat for sale",
            "buy_slot" => "Bought Seat",
            "sell_share" => "Sold Fraction",
            "buy_share" => "Bought Fraction",
            "user_deal_damage_boss" => "Dealt Damage Boss",
            "trophy_event_earned" => "Earned Trohies",
            "user_complete_quest" => "Completed Quest",
            "user_kill_boss" => "Killed Boss",
            "donate" => "Donated",
            "link_social" => "Link Social",
            "burn_slot" => "Burned Seat",
            "update_price_slot" => "Updated selling seat price",
            "cancel_sell_slot" => "Canceled sell seat",
            "approve" => "Approved",
            "guild_owner_trophy_guild_earned" => "Claim guild event trophy",
            _ => type,
        };
    }

    /// <summary>
    /// Returns null when the SDK gives no referral record; otherwise copies four fields into the
    /// game's model.
    /// </summary>
    public static async Task<CodeReferralDataModel> GetReferralCode()
    {
        ReferralCodeDTO res = await MiraiReferral.GetReferralCode();
        if (res == null)
        {
            return null;
        }
        return new CodeReferralDataModel
        {
            commission = res.commission,
            status = res.status,
            miraiId = res.miraiId,
            referralCode = res.referralCode
        };
    }

    /// <summary>
    /// Returns the status flag of the SDK response; a null response throws NullReferenceException.
    /// </summary>
    public static async Task<bool> InputInviterReferralCode(string code)
    {
        TypeReferralCodeDTO res = await MiraiReferral.TypeReferralCode(code);
        return res.status;
    }

    /// <summary>
    /// Builds one entry per referred user, then attaches GuildTech referral data by matching each
    /// record's user.userId with the entry's miraiId. Entries with no match keep the default value
    /// that List.Find returns. Each entry scans the whole data list, so n users and m records cost
    /// up to n times m comparisons.
    /// </summary>
    public static async Task<List<ReferralChildrenData>> GetReferralChildrenList()
    {
        List<ReferralUser> childList = await MiraiReferral.GetReferredUsers(0);
        List<ReferralChildrenData> listReturn = new List<ReferralChildrenData>();
        foreach (ReferralUser x in childList)
        {
            listReturn.Add(new ReferralChildrenData
            {
                address = x.address,
                country = x.country,
                name = x.name,
                miraiId = x.miraiId
            });
        }

        List<ChildReferralData> childrenReferralsData = await GuildTech.GetChildrenReferralData();
        foreach (ReferralChildrenData item in listReturn)
        {
            ChildReferralData foundData = childrenReferralsData.Find((ChildReferralData x) => x.user.userId == item.miraiId);
            item.data = foundData;
        }
        return listReturn;
    }

    /// <summary>
    /// Awaits the download, then decodes the response as a texture. The finally block disposes the
    /// request whether decoding succeeded or an exception was thrown.
    /// </summary>
    public static async Task<Texture> GetTexture(string url)
    {
        UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);
        try
        {
            await request.SendWebRequest();
            return DownloadHandlerTexture.GetContent(request);
        }
        finally
        {
            request?.Dispose();
        }
    }

    public static void OpenUrl(string url)
    {
        Application.OpenURL(url);
    }

    /// <summary>
    /// Appends userMiraiId to the route's query string as given, and returns the key-value result
    /// the app sends back.
    /// </summary>
    public static async Task<IDictionary<string, string>> OpenMiraiShop(string userMiraiId)
    {
        return await MiraiSDK.CallMiraiApp("petopia_pack?miraiId=" + userMiraiId, "buy_pack", System.Threading.CancellationToken.None);
    }

    /// <summary>
    /// Logs the address, then keeps its first five and last five characters around "...", so a
    /// 42-character address becomes 13 characters. Fewer than five characters makes Substring throw
    /// ArgumentOutOfRangeException, and null throws NullReferenceException. Between five and ten
    /// characters, the two ends overlap or repeat characters.
    /// </summary>
    public static string TrucateAddressString(string address)
    {
        Debug.Log("trucate address : " + address);
        string startString = address.Substring(0, 5);
        string endString = address.Substring(address.Length - 5);
        return startString + "..." + endString;
    }
}
