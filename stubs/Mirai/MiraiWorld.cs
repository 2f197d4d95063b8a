// Stand-in for the Mirai SDK's services (MiraiSDK, MiraiID, MiraiReferral, GuildTech): one in-memory world, no network.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Mirai
{
    public static class MiraiSDK
    {
        // What the Mirai app answers to the next CallMiraiApp (a test may set it); otherwise the app returns nothing.
        public static IDictionary<string, string> NextAppResult;

        public static Task InitAsync() => Task.CompletedTask;

        public static Task<IDictionary<string, string>> CallMiraiApp(string path, string action, CancellationToken cancellationToken = default)
        {
            if (cancellationToken.IsCancellationRequested) return Task.FromCanceled<IDictionary<string, string>>(cancellationToken);
            IDictionary<string, string> result = NextAppResult ?? new Dictionary<string, string>();
            NextAppResult = null;
            return Task.FromResult(result);
        }

        // Empties the whole world (accounts, session, guilds, referrals) and drops every listener (tests).
        public static void Reset()
        {
            NextAppResult = null;
            MiraiWorld.Reset();
        }
    }

    public static class MiraiID
    {
        public static event Action OnAuthStateChanged;

        public static TokenData Token { get; private set; }
        public static UserProfile UserProfile => MiraiWorld.Me?.profile;

        // Any non-empty email/password logs in; the same email is always the same Mirai user.
        public static Task<TokenData> LoginEmailPassword(string email, string password) => MiraiWorld.Run(() =>
        {
            if (string.IsNullOrWhiteSpace(email) || string.IsNullOrEmpty(password))
                throw new DappException("Email and password are required");
            string mail = email.Trim().ToLowerInvariant();
            return SignIn(MiraiWorld.Account("mid" + MiraiWorld.Hex("mail:" + mail).Substring(0, 12), mail.Split('@')[0], "", null));
        });

        public static Task<TokenData> LoginSocial(LoginSocialType type, CancellationToken cancellationToken = default)
        {
            if (cancellationToken.IsCancellationRequested) return Task.FromCanceled<TokenData>(cancellationToken);
            return MiraiWorld.Run(() =>
            {
                string userId = "mid" + MiraiWorld.Hex("social:" + type).Substring(0, 12);
                var social = new GuildData.VerifiedSocial { id = userId, socialId = type + "-" + userId, givenName = type + " user", familyName = "", provider = type.ToString(), username = type.ToString().ToLowerInvariant() + "_user", picture = "" };
                return SignIn(MiraiWorld.Account(userId, social.givenName, "", social));
            });
        }

        // Registration and password recovery happen on Mirai's web pages; here they simply complete.
        public static Task Register(CancellationToken cancellationToken = default) =>
            cancellationToken.IsCancellationRequested ? Task.FromCanceled(cancellationToken) : Task.CompletedTask;

        public static Task Forgot(CancellationToken cancellationToken = default) =>
            cancellationToken.IsCancellationRequested ? Task.FromCanceled(cancellationToken) : Task.CompletedTask;

        public static async UniTask Logout()
        {
            if (MiraiWorld.Me == null) return;
            MiraiWorld.Me = null;
            Token = null;
            OnAuthStateChanged?.Invoke();
        }

        // Token format (for whoever checks it): "mirai.<userId>.<serial>".
        private static TokenData SignIn(MiraiWorld.Acc account)
        {
            MiraiWorld.Me = account;
            int n = ++MiraiWorld.Serial;
            Token = new TokenData
            {
                access_token = "mirai." + account.profile.userId + "." + n,
                refresh_token = "mirai-refresh." + account.profile.userId + "." + n,
                id_token = "mirai-id." + account.profile.userId + "." + n,
                expires_in = 3600,
                refresh_expires_in = 86400,
                type = "Bearer"
            };
            OnAuthStateChanged?.Invoke();
            return Token;
        }

        internal static void Reset()
        {
            Token = null;
            OnAuthStateChanged = null;
        }
    }

    public static class MiraiReferral
    {
        public const int Commission = 10; // percent of each purchase a referred user makes that goes to the referrer

        public static Task<ReferralCodeDTO> GetReferralCode() => MiraiWorld.Run(() =>
        {
            var me = MiraiWorld.RequireMe();
            return new ReferralCodeDTO { referralCode = me.code, miraiId = me.profile.userId, commission = Commission, status = true };
        });

        // Unknown codes, one's own code, a second referrer and a code of one's own referred user are refused (status false).
        public static Task<TypeReferralCodeDTO> TypeReferralCode(string code) => MiraiWorld.Run(() =>
        {
            var me = MiraiWorld.RequireMe();
            var owner = MiraiWorld.Accounts.Values.FirstOrDefault(a => string.Equals(a.code, code?.Trim(), StringComparison.OrdinalIgnoreCase));
            bool ok = owner != null && owner != me && me.referrer == null && owner.referrer != me.profile.userId;
            if (ok) me.referrer = owner.profile.userId;
            return new TypeReferralCodeDTO { status = ok };
        });

        public static Task<List<ReferralUser>> GetReferredUsers(int page) => MiraiWorld.Run(() =>
        {
            var me = MiraiWorld.RequireMe();
            return MiraiWorld.Accounts.Values.Where(a => a.referrer == me.profile.userId)
                .Skip(Math.Max(page, 0) * 100).Take(100).Select(ToReferralUser).ToList();
        });

        public static Task<ReferralUser> FetchOriginReferralUser() => MiraiWorld.Run(() =>
        {
            var me = MiraiWorld.RequireMe();
            return me.referrer == null ? null : ToReferralUser(MiraiWorld.Accounts[me.referrer]);
        });

        private static ReferralUser ToReferralUser(MiraiWorld.Acc a) => new ReferralUser
        {
            name = (a.profile.givenName + " " + a.profile.familyName).Trim(),
            address = a.profile.address,
            country = "",
            miraiId = a.profile.userId
        };
    }

    public static class GuildTech
    {
        public sealed class TechConfig
        {
            public double fee;
        }

        public static TechConfig GuildTechConfig { get; } = new TechConfig { fee = 0.01 };
        public static MyGuildHandle MyGuild { get; private set; } = new MyGuildHandle();
        public static GuildTechUser User => MiraiWorld.Me?.tech;
        public static double ReferralProfit => MiraiWorld.Me == null ? 0d : MiraiWorld.ChildrenOf(MiraiWorld.Me).Sum(a => a.referralEarned);

        public static Task LinkAddress(CancellationToken cancellationToken = default)
        {
            if (cancellationToken.IsCancellationRequested) return Task.FromCanceled(cancellationToken);
            return MiraiWorld.Run(() =>
            {
                var me = MiraiWorld.RequireMe();
                if (me.profile.address == null) me.profile.address = me.tech.address = "0x" + MiraiWorld.Hex("wallet:" + me.profile.userId);
            });
        }

        public static Task<List<LeaderboardData>> GetLeaderboards() =>
            MiraiWorld.Run(() => MiraiWorld.Boards.Select(b => new LeaderboardData { _id = b.Key, name = b.Value }).ToList());

        // Scores come from the guilds' own data: members (also for leaderboard ids this SDK does not know), seat price, fractions;
        // a leaderboard the game server scores (GuildTechServer.Board) from what it holds.
        public static Task<GuildScoresDTO> GetGuildScores(string leaderboardId, string name, int page, int limit, SortType sortType) => MiraiWorld.Run(() =>
        {
            var scored = MiraiWorld.Guilds
                .Where(g => string.IsNullOrEmpty(name) || g.data.name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(g => new GuildScoreData { guild = g.data, score = MiraiWorld.Score(g, leaderboardId) });
            var sorted = (sortType == SortType.High2Low ? scored.OrderByDescending(s => s.score) : scored.OrderBy(s => s.score))
                .ThenBy(s => s.guild.name, StringComparer.Ordinal).ToList();
            return new GuildScoresDTO { count = sorted.Count, data = MiraiWorld.Page(sorted, page, limit, false) };
        });

        public static Task CreateGuild(string name, double slotPrice, object metadata, float txGuildOwnerShare, ProfitPercentConfig profitPercentConfig) => MiraiWorld.Run(() =>
        {
            var me = MiraiWorld.RequireFree();
            MiraiWorld.CheckGuildFields(null, name, slotPrice, MiraiWorld.Stored(profitPercentConfig));
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string id = "guild" + (++MiraiWorld.Serial);
            var g = new MiraiWorld.Guild
            {
                data = new MyGuildData
                {
                    _id = id, address = "0x" + MiraiWorld.Hex("guild:" + id), name = name.Trim(), slotPrice = slotPrice,
                    maxMembers = MiraiWorld.MaxMembers, metadata = metadata == null ? new JObject() : JToken.FromObject(metadata),
                    numberAllowUpdate = 3, startAllowUpdateTimestamp = now, endAllowUpdateTimestamp = now + 30L * 24 * 3600,
                    owner = new GuildData.GuildOwner { userId = me.profile.userId, verifiedSocial = me.social },
                    ProfitPercentConfig = MiraiWorld.Stored(profitPercentConfig)
                }
            };
            MiraiWorld.Guilds.Add(g);
            MiraiWorld.Join(g, me);
            MiraiWorld.Record(g, me, "create_guild", 0, GuildTechConfig.fee, JObject.FromObject(new
            {
                name = g.data.name, slotPrice, owner = new { userId = me.profile.userId, address = me.profile.address }
            }));
        });

        public static Task RequestJoinGuild(string guildId) => MiraiWorld.Run(() =>
        {
            var me = MiraiWorld.RequireFree();
            var g = MiraiWorld.Find(guildId);
            if (g.requests.Any(r => r.user == me.profile.userId && r.status == "pending")) throw new DappException("You already requested to join this guild");
            if (MiraiWorld.Seats(g) >= g.data.maxMembers) throw new DappException("Guild is full");
            g.requests.Add(new RequestJoinGuild { _id = "request" + (++MiraiWorld.Serial), guild = g.data._id, user = me.profile.userId, status = "pending", createdAt = DateTime.UtcNow });
        });

        public static Task<List<RequestJoinGuild>> ListRequestsJoinGuildOfUser(CancellationToken cancellationToken = default)
        {
            if (cancellationToken.IsCancellationRequested) return Task.FromCanceled<List<RequestJoinGuild>>(cancellationToken);
            return MiraiWorld.Run(() =>
            {
                var me = MiraiWorld.RequireMe();
                return MiraiWorld.Guilds.SelectMany(g => g.requests).Where(r => r.user == me.profile.userId && r.status == "pending").ToList();
            });
        }

        // A seat is bought from the cheapest holder selling one when that is no dearer than a new seat (or the guild is full);
        // otherwise a new seat is minted at the curve price (see MiraiWorld.SeatPrice).
        public static Task BuySlot(string guildAddress) => MiraiWorld.Run(() =>
        {
            var me = MiraiWorld.RequireFree();
            var g = MiraiWorld.Find(guildAddress);
            double price = MiraiWorld.SlotQuote(g, out SellSlotData listing);
            if (listing != null) g.onSale.Remove(listing);
            MiraiWorld.Join(g, me);
            MiraiWorld.Pay(me, price);
            MiraiWorld.Record(g, me, "buy_slot", 1, price, listing == null ? null : JObject.FromObject(new { seller = listing.user }));
        });

        public static Task BuyShare(string guildAddress, long amount, long index = 0) => MiraiWorld.Run(() =>
        {
            var me = MiraiWorld.RequireMe();
            var g = MiraiWorld.Find(guildAddress);
            if (amount < 1) throw new DappException("Amount must be at least 1");
            long supply = MiraiWorld.Supply(g);
            if (index != 0 && index != supply + 1) throw new DappException("The fraction price has changed, please try again");
            double price = MiraiWorld.ShareCost(supply, supply + amount);
            g.shares[me.profile.userId] = g.shares.TryGetValue(me.profile.userId, out long held) ? held + amount : amount;
            MiraiWorld.Pay(me, price);
            MiraiWorld.Record(g, me, "buy_share", amount, price, null);
        });

        public static Task SellShare(string guildAddress, long amount) => MiraiWorld.Run(() =>
        {
            var me = MiraiWorld.RequireMe();
            var g = MiraiWorld.Find(guildAddress);
            g.shares.TryGetValue(me.profile.userId, out long held);
            if (amount < 1 || amount > held) throw new DappException("Not enough fractions to sell");
            long supply = MiraiWorld.Supply(g);
            double price = MiraiWorld.ShareCost(supply - amount, supply);
            if (held == amount) g.shares.Remove(me.profile.userId);
            else g.shares[me.profile.userId] = held - amount;
            MiraiWorld.Record(g, me, "sell_share", amount, price, null);
        });

        public static Task<double> GetBuySlotPrice(string guildId) => MiraiWorld.Run(() => MiraiWorld.SlotQuote(MiraiWorld.Find(guildId), out _));

        public static Task<SharePriceData> GetBuySharePrice(string guildId, long amount) => MiraiWorld.Run(() =>
        {
            long supply = MiraiWorld.Supply(MiraiWorld.Find(guildId));
            return new SharePriceData { price = MiraiWorld.ShareCost(supply, supply + Math.Max(amount, 0)), index = supply + 1 };
        });

        public static Task<double> GetSellSharePrice(string guildId, long amount) => MiraiWorld.Run(() =>
        {
            long supply = MiraiWorld.Supply(MiraiWorld.Find(guildId));
            if (amount > supply) throw new DappException("Not enough fractions in supply");
            return MiraiWorld.ShareCost(supply - Math.Max(amount, 0), supply);
        });

        public static Task<SellSlotData> GetMySlotOnSale() => MiraiWorld.Run(() => MiraiWorld.ListingOf(MiraiWorld.RequireMe()));

        public static Task<List<SellSlotData>> GetSlotsOnSaleOfGuild(string guildId) => MiraiWorld.Run(() => MiraiWorld.Find(guildId).onSale.ToList());

        public static Task CancelSellSlot(string guildAddress) => MiraiWorld.Run(() =>
        {
            var me = MiraiWorld.RequireMe();
            var g = MiraiWorld.Find(guildAddress);
            var listing = g.onSale.FirstOrDefault(s => s.user == me.profile.userId) ?? throw new DappException("You have no seat on sale in this guild");
            g.onSale.Remove(listing);
            MiraiWorld.Join(g, me);
            MiraiWorld.Record(g, me, "cancel_sell_slot", 1, listing.price, null);
        });

        public static Task UpdatePriceSellSlot(string guildAddress, double price) => MiraiWorld.Run(() =>
        {
            var me = MiraiWorld.RequireMe();
            var g = MiraiWorld.Find(guildAddress);
            var listing = g.onSale.FirstOrDefault(s => s.user == me.profile.userId) ?? throw new DappException("You have no seat on sale in this guild");
            if (!(price > 0)) throw new DappException("Price must be greater than 0");
            listing.price = price;
            MiraiWorld.Record(g, me, "update_price_slot", 1, price, null);
        });

        public static Task<List<GuildTechUser>> GetUsersOfGuild(string guildId) =>
            MiraiWorld.Run(() => MiraiWorld.Find(guildId).members.Select(id => MiraiWorld.Accounts[id].tech).ToList());

        public static Task<List<MyShareOfGuildData>> GetMyShares() => MiraiWorld.Run(() =>
        {
            var me = MiraiWorld.RequireMe();
            return MiraiWorld.Guilds.Where(g => g.shares.ContainsKey(me.profile.userId))
                .Select(g => new MyShareOfGuildData { guild = g.data, amount = g.shares[me.profile.userId] }).ToList();
        });

        public static Task<long> GetTotalShareOfGuild(string guildId) => MiraiWorld.Run(() => MiraiWorld.Supply(MiraiWorld.Find(guildId)));

        public static Task<long> GetMyShareOfGuild(string guildId) => MiraiWorld.Run(() =>
        {
            var me = MiraiWorld.RequireMe();
            return MiraiWorld.Find(guildId).shares.TryGetValue(me.profile.userId, out long held) ? held : 0L;
        });

        public static Task<List<UserHistory>> GetUserHistories(int page, int limit) =>
            MiraiWorld.Run(() => MiraiWorld.Page(MiraiWorld.RequireMe().history, page, limit, true));

        public static Task<List<ChildReferralData>> GetChildrenReferralData() => MiraiWorld.Run(() =>
            MiraiWorld.ChildrenOf(MiraiWorld.RequireMe()).Select(a => new ChildReferralData
            {
                user = MiraiWorld.Ref(a), totalReferralPrice = a.referralEarned
            }).ToList());

        internal static void Reset() => MyGuild = new MyGuildHandle();

        // The logged-in user's guild as seen by the SDK; Data is null while the user holds no seat in a guild.
        public sealed class MyGuildHandle
        {
            public event Action<Message> OnChatMessage;

            public MyGuildData Data => Mine()?.data;
            public bool MeIsOwner => Data != null && Data.owner.userId == MiraiWorld.Me.profile.userId;

            public Task Fetch() => Task.CompletedTask;

            // Name and seat price may change at any time; the profit split only inside the allowed window and count.
            public Task UpdateGuild(string name, double slotPrice, float txGuildOwnerShare, ProfitPercentConfig profitPercentConfig) => MiraiWorld.Run(() =>
            {
                var g = Owned(out var me);
                var d = g.data;
                string newName = string.IsNullOrWhiteSpace(name) ? d.name : name.Trim();
                var config = MiraiWorld.Stored(profitPercentConfig ?? d.ProfitPercentConfig);
                MiraiWorld.CheckGuildFields(g, newName, slotPrice, config);
                bool splitChanged = config.GuildOwnerPercent != d.ProfitPercentConfig.GuildOwnerPercent || config.SharesOwnerPercent != d.ProfitPercentConfig.SharesOwnerPercent;
                if (splitChanged)
                {
                    long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                    if (d.numberAllowUpdate <= 0 || now < d.startAllowUpdateTimestamp || now >= d.endAllowUpdateTimestamp)
                        throw new DappException("The guild's earnings can not be updated now");
                    d.numberAllowUpdate--;
                }
                var prev = MiraiWorld.Snapshot(d);
                d.name = newName;
                d.slotPrice = slotPrice;
                d.ProfitPercentConfig = config;
                MiraiWorld.Record(g, me, "update_guild", 0, 0, JObject.FromObject(new { prevGuild = prev, updatedGuild = MiraiWorld.Snapshot(d) }));
            });

            // The seat leaves the guild with its holder and waits, on sale, for a buyer (BuySlot) or a cancel.
            public Task SellSlot(double price) => MiraiWorld.Run(() =>
            {
                var g = Seat(out var me);
                if (!(price > 0)) throw new DappException("Price must be greater than 0");
                g.members.Remove(me.profile.userId);
                g.onSale.Add(new SellSlotData { guild = g.data, user = me.profile.userId, price = price });
                MiraiWorld.Record(g, me, "sell_slot", 1, price, null);
            });

            public Task BurnSlot() => MiraiWorld.Run(() =>
            {
                var g = Seat(out var me);
                g.members.Remove(me.profile.userId);
                MiraiWorld.Record(g, me, "burn_slot", 1, 0, null);
            });

            public Task<List<GuildHistory>> GetGuildHistories(int page, int limit) =>
                MiraiWorld.Run(() => MiraiWorld.Page(Member(out _).history, page, limit, true));

            public Task<List<string>> OnlineUsers() => MiraiWorld.Run(() =>
            {
                Member(out var me);
                return new List<string> { me.profile.userId };
            });

            public Task SendChat(string message) => MiraiWorld.Run(() =>
            {
                var g = Member(out var me);
                if (string.IsNullOrWhiteSpace(message)) throw new DappException("Message is empty");
                var m = new Message { _id = "message" + (++MiraiWorld.Serial), user = MiraiWorld.Ref(me), message = message, createdAt = DateTime.UtcNow };
                g.chat.Add(m);
                OnChatMessage?.Invoke(m);
            });

            // Newest first, as the chat window expects.
            public Task<List<Message>> GetChatHistory(int page, int limit) =>
                MiraiWorld.Run(() => MiraiWorld.Page(Member(out _).chat, page, limit, true));

            public Task<List<RequestJoinGuild>> ListRequestsJoinGuild() =>
                MiraiWorld.Run(() => Owned(out _).requests.Where(r => r.status == "pending").ToList());

            private static MiraiWorld.Guild Mine() => MiraiWorld.Me == null ? null : MiraiWorld.GuildOf(MiraiWorld.Me);

            private static MiraiWorld.Guild Member(out MiraiWorld.Acc me)
            {
                me = MiraiWorld.RequireMe();
                return Mine() ?? throw new DappException("You are not in a guild");
            }

            private static MiraiWorld.Guild Owned(out MiraiWorld.Acc me)
            {
                var g = Member(out me);
                if (g.data.owner.userId != me.profile.userId) throw new DappException("Only the guild owner can do this");
                return g;
            }

            private static MiraiWorld.Guild Seat(out MiraiWorld.Acc me)
            {
                var g = Member(out me);
                if (g.data.owner.userId == me.profile.userId) throw new DappException("The guild owner can not give up the owner's seat");
                return g;
            }
        }
    }

    internal static class MiraiWorld
    {
        internal sealed class Acc
        {
            public UserProfile profile;
            public GuildTechUser tech;
            public GuildData.VerifiedSocial social;
            public string code;
            public string referrer;
            public double referralEarned; // what this user's purchases have earned their referrer
            public readonly List<UserHistory> history = new List<UserHistory>();
        }

        internal sealed class Guild
        {
            public MyGuildData data;
            public readonly List<string> members = new List<string>();
            public readonly List<SellSlotData> onSale = new List<SellSlotData>();
            public readonly Dictionary<string, long> shares = new Dictionary<string, long>();
            public readonly List<Message> chat = new List<Message>();
            public readonly List<GuildHistory> history = new List<GuildHistory>();
            public readonly List<RequestJoinGuild> requests = new List<RequestJoinGuild>();
        }

        public const int MaxMembers = 50;
        public const double ShareUnit = 0.00001;
        public static readonly Dictionary<string, string> Boards = new Dictionary<string, string>
        {
            { "members", "Members" }, { "seat_price", "Seat Price" }, { "fractions", "Fractions" }
        };

        // The leaderboards the game server scores (GuildTechServer.Board).
        public static readonly Dictionary<string, Func<string, double>> ServerScores = new Dictionary<string, Func<string, double>>();
        public static readonly Dictionary<string, Acc> Accounts = new Dictionary<string, Acc>();
        public static readonly List<Guild> Guilds = new List<Guild>();
        public static Acc Me;
        public static int Serial;

        public static void Reset()
        {
            Accounts.Clear();
            Guilds.Clear();
            Me = null; // Serial goes on: the backend's ids never come back (a game's caches keyed by them stay apart)
            MiraiID.Reset();
            GuildTech.Reset();
        }

        // The SDK's calls and the game server's (GuildTechServer, on the server's threads) take turns.
        public static object Gate = new object();

        public static Task<T> Run<T>(Func<T> body)
        {
            try { lock (Gate) return Task.FromResult(body()); }
            catch (Exception e) { return Task.FromException<T>(e); }
        }

        public static Task Run(Action body) => Run(() => { body(); return true; });

        public static string Hex(string seed)
        {
            using (var sha = SHA1.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(seed)).Select(b => b.ToString("x2")));
        }

        public static Acc Account(string userId, string givenName, string familyName, GuildData.VerifiedSocial social)
        {
            if (!Accounts.TryGetValue(userId, out var a))
            {
                a = new Acc
                {
                    profile = new UserProfile { userId = userId, givenName = givenName, familyName = familyName },
                    tech = new GuildTechUser { userId = userId },
                    social = social,
                    code = Hex("code:" + userId).Substring(0, 8).ToUpperInvariant()
                };
                Accounts.Add(userId, a);
            }
            return a;
        }

        public static Acc RequireMe() => Me ?? throw new DappException("Not logged in to Mirai ID");

        // Logged in and holding no seat anywhere (neither in a guild nor on sale).
        public static Acc RequireFree()
        {
            var me = RequireMe();
            if (GuildOf(me) != null) throw new DappException("You are already in a guild");
            if (ListingOf(me) != null) throw new DappException("You already have a seat in another guild");
            return me;
        }

        public static Guild Find(string idOrAddress) =>
            Guilds.FirstOrDefault(g => g.data._id == idOrAddress || g.data.address == idOrAddress) ?? throw new DappException("Guild not found");

        public static Guild GuildOf(Acc a) => Guilds.FirstOrDefault(g => g.members.Contains(a.profile.userId));

        public static SellSlotData ListingOf(Acc a) => Guilds.SelectMany(g => g.onSale).FirstOrDefault(s => s.user == a.profile.userId);

        public static IEnumerable<Acc> ChildrenOf(Acc a) => Accounts.Values.Where(c => c.referrer == a.profile.userId);

        public static int Seats(Guild g) => g.members.Count + g.onSale.Count;

        public static long Supply(Guild g) => g.shares.Values.Sum();

        public static void Join(Guild g, Acc a)
        {
            g.members.Add(a.profile.userId);
            foreach (var r in Guilds.SelectMany(x => x.requests).Where(r => r.user == a.profile.userId && r.status == "pending")) r.status = "cancelled";
            Sync(g);
        }

        public static void Sync(Guild g) => g.data.UserCount = Seats(g);

        // A new seat costs slotPrice x (1 + 0.1 x seats already held beyond the owner's): every seat sold makes the next 10% dearer.
        public static double SeatPrice(Guild g) => g.data.slotPrice * (1 + 0.1 * Math.Max(Seats(g) - 1, 0));

        public static double SlotQuote(Guild g, out SellSlotData listing)
        {
            listing = g.onSale.OrderBy(s => s.price).FirstOrDefault();
            double fresh = SeatPrice(g);
            bool full = Seats(g) >= g.data.maxMembers;
            if (listing != null && (full || listing.price <= fresh)) return listing.price;
            listing = null;
            if (full) throw new DappException("Guild is full");
            return fresh;
        }

        // Fraction n (counting from 1) costs ShareUnit x n, so buying moves up the curve and selling moves back down it.
        public static double ShareCost(long fromSupply, long toSupply) =>
            ShareUnit * (toSupply * (toSupply + 1) - fromSupply * (fromSupply + 1)) / 2d;

        public static void Pay(Acc buyer, double price)
        {
            if (buyer.referrer != null) buyer.referralEarned += price * MiraiReferral.Commission / 100d;
        }

        public static double Score(Guild g, string board)
        {
            if (ServerScores.TryGetValue(board, out var score)) return score(g.data._id);
            switch (board)
            {
                case "seat_price": return Seats(g) >= g.data.maxMembers ? g.data.slotPrice : SeatPrice(g);
                case "fractions": return Supply(g);
                default: return g.data.UserCount;
            }
        }

        public static void CheckGuildFields(Guild self, string name, double slotPrice, ProfitPercentConfig config)
        {
            if (string.IsNullOrWhiteSpace(name)) throw new DappException("Guild name is required");
            if (Guilds.Any(g => g != self && string.Equals(g.data.name, name.Trim(), StringComparison.OrdinalIgnoreCase)))
                throw new DappException("Guild name already exists");
            if (!(slotPrice > 0)) throw new DappException("Seat price must be greater than 0");
            if (config == null || config.GuildOwnerPercent < 0 || config.SharesOwnerPercent < 0 || config.SlotsOwnerPercent < -1e-9)
                throw new DappException("Invalid earnings split");
        }

        // The guild as the chain stores it: rewardShareForMembers is the fractions' part, guildOwnerShare the owner's part of the rest.
        public static object Snapshot(GuildData d) => new
        {
            d._id, d.address, d.name, d.slotPrice,
            rewardShareForMembers = d.ProfitPercentConfig.SharesOwnerPercent,
            guildOwnerShare = d.ProfitPercentConfig.SharesOwnerPercent >= 1 ? 0 : d.ProfitPercentConfig.GuildOwnerPercent / (1 - d.ProfitPercentConfig.SharesOwnerPercent)
        };

        // The split as the backend keeps it: the SDK sends each share as a single-precision JSON number and reads it back.
        public static ProfitPercentConfig Stored(ProfitPercentConfig c) => c == null ? null : new ProfitPercentConfig(Json(c.GuildOwnerPercent), Json(c.SharesOwnerPercent));

        private static double Json(double share) => JToken.Parse(Newtonsoft.Json.JsonConvert.SerializeObject((float)share)).Value<double>();

        public static MiraiUserRef Ref(Acc a) => new MiraiUserRef { _id = a.profile.userId, userId = a.profile.userId, address = a.profile.address };

        public static void Record(Guild g, Acc a, string type, long amount, double price, JObject metadata)
        {
            Sync(g);
            var now = DateTime.UtcNow;
            g.history.Add(new GuildHistory { type = type, guild = g.data._id, user = Ref(a), amount = amount, price = price, metadata = metadata, createdAt = now });
            a.history.Add(new UserHistory { type = type, guild = g.data, user = a.profile.userId, amount = amount, price = price, metadata = metadata, createdAt = now });
        }

        // Pages count from 1; histories and chat come newest first.
        public static List<T> Page<T>(List<T> all, int page, int limit, bool newestFirst)
        {
            IEnumerable<T> items = newestFirst ? Enumerable.Reverse(all) : all;
            return items.Skip((Math.Max(page, 1) - 1) * Math.Max(limit, 0)).Take(Math.Max(limit, 0)).ToList();
        }
    }
}
