// Stand-in for the game server's account side: login, the player's profile, referral, gift codes, tracking and small services.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class AccountRoutes
    {
        // The one gift code: 100 gems and 1000 gold, once per player.
        public const string GiftCode = "WELCOME";

        public static void Map(Routes r)
        {
            var s = r.State;

            // ---- login: a guest by device id, or a Mirai ID account by its token (the token stands for the account) ----
            r.Post("/v1/auth/login-guest", q =>
            {
                string device = q.Need("device_id");
                var p = s.Players.Values.FirstOrDefault(x => x.guest_id == device) ?? s.NewPlayer(device, null);
                return s.IssueTokens(p);
            }, auth: false);
            r.Post("/v1/auth/refresh-token", q =>
            {
                string refresh = q.Need("refresh_token");
                if (!s.RefreshTokens.TryGetValue(refresh, out var id) || !s.Players.ContainsKey(id)) throw new ApiError(401, "Unknown refresh token");
                s.RefreshTokens.Remove(refresh);
                return s.IssueTokens(s.Players[id]);
            }, auth: false);
            r.Post("/v1/auth/check-linked-mirai", q => ByMirai(s, q.Need("token")) != null, auth: false);
            r.Post("/v1/auth/login-mirai", q => s.IssueTokens(ByMirai(s, q.Need("token")) ?? throw ApiError.NotFound("No account is linked to this Mirai ID")), auth: false);
            r.Post("/v1/auth/register-mirai", q =>
            {
                string token = q.Need("token");
                if (ByMirai(s, token) != null) throw ApiError.Bad("This Mirai ID already has an account");
                return s.IssueTokens(s.NewPlayer(null, token));
            }, auth: false);
            r.Post("/v1/auth/link-mirai", q =>
            {
                string token = q.Need("token");
                if (ByMirai(s, token) != null) throw ApiError.Bad("This MiraiID already linked to another account!");
                if (q.Player.MiraiToken != null) throw ApiError.Bad("This account is already linked to a Mirai ID");
                q.Player.MiraiToken = token;
                q.Player.mirai_id = ServerState.MiraiIdOf(token);
                return true;
            });

            // ---- the player ----
            r.Get("/v1/user/me", q => s.MyInfo(q.Player));
            r.Post("/v1/user/open-game", q => { q.Player.AddCount("open_game"); return true; });
            r.Post("/v1/user/game-data", q => { q.Player.game_data = q.Str("game_data"); return s.MyInfo(q.Player); });
            r.Post("/v1/user/avatar", q =>
            {
                string code = q.Need("avatar_code");
                if (int.TryParse(code, out var ingame) && !s.HeroesOf(q.Player).Any(h => h.ingame_id == ingame)) throw ApiError.Bad("You do not own this hero");
                q.Player.extra_data.avatar_code = code;
                return s.MyInfo(q.Player);
            });
            // The first rename is free; later ones cost 80 gems (the price PanelUserProfiler shows).
            r.Post("/v1/user/nickname", q =>
            {
                string nick = (q.Str("nickname") ?? "").Trim();
                if (nick.Length < 3 || nick.Length > 20) throw ApiError.Bad("A nickname has 3 to 20 characters");
                if (s.Players.Values.Any(x => x != q.Player && x.extra_data.nickname == nick)) throw ApiError.Bad("This nickname is taken");
                var rename = q.Player.free_rename;
                if (rename.used < rename.total) rename.used++;
                else s.Spend(q.Player, Items.Gem, 80);
                q.Player.extra_data.nickname = nick;
                return s.MyInfo(q.Player);
            });
            r.Post("/v1/user/airbridge-id", q => { q.Player.extra_data.air_bridge_id = q.Str("air_bridge_id"); return true; });
            r.Post("/v1/user/airbridge-channel", q => { q.Player.extra_data.air_bridge_channel = q.Str("air_bridge_channel"); return true; });
            r.Post("/v1/user/introduction", q => { q.Player.extra_data.leaderboard_intro = q.Str("leaderboard_intro"); return true; });
            r.Post("/v1/user/delete", q =>
            {
                if (q.Str("user_id") != q.Player.id.ToString()) throw ApiError.Bad("You can only delete your own account");
                int id = q.Player.id;
                s.Players.Remove(id);
                foreach (var t in s.AccessTokens.Where(t => t.Value == id).Select(t => t.Key).ToList()) s.AccessTokens.Remove(t);
                foreach (var t in s.RefreshTokens.Where(t => t.Value == id).Select(t => t.Key).ToList()) s.RefreshTokens.Remove(t);
                return true;
            });
            r.Get("/v1/user/search", q =>
            {
                var ids = (q.Query("mirai_ids") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
                return new JArray(s.Players.Values.Where(p => p.mirai_id != null && ids.Contains(p.mirai_id)).Select(s.UserCard));
            });
            r.Get("/v1/user/mirai/{miraiId}", q => s.UserCard(s.Players.Values.FirstOrDefault(p => p.mirai_id == q.Route("miraiId")) ?? throw ApiError.NotFound("User not found")));
            r.Get("/v1/user/{userId}", q => s.UserCard(s.PlayerById(q.RouteInt("userId"))));
            r.Get("/v1/user/{userId}/heroes", q => s.Page(s.HeroesOf(s.PlayerById(q.RouteInt("userId"))), 0, 100, s.HeroJson));

            // ---- referral: a player's code, entered once by another player; quests count the players invited ----
            r.Post("/v1/referral/init-code", q =>
            {
                string code = q.Need("code");
                if (!string.IsNullOrEmpty(q.Player.ref_code)) throw ApiError.Bad("Your referral code is already set");
                if (s.Players.Values.Any(p => p.ref_code == code)) throw ApiError.Bad("This referral code is taken");
                q.Player.ref_code = code;
                return true;
            });
            r.Post("/v1/referral/input-code", q =>
            {
                string code = q.Need("code");
                var inviter = s.Players.Values.FirstOrDefault(p => p.ref_code == code);
                if (inviter == null || inviter == q.Player) throw ApiError.Bad("Invalid referral code");
                if (!string.IsNullOrEmpty(q.Player.ref_from_user_id)) throw ApiError.Bad("You have already entered a referral code");
                q.Player.ref_from_user_id = inviter.id.ToString();
                return true;
            });
            r.Get("/v1/referral/quests", q => new JArray(ReferralQuests.Select(x => ReferralQuestJson(s, q.Player, x))));
            r.Post("/v1/referral/quests/claim", q =>
            {
                var quest = ReferralQuests.FirstOrDefault(x => x.id == q.Str("quest_id")) ?? throw ApiError.NotFound("Quest not found");
                if (q.Player.Claimed.Contains("referral:" + quest.id)) throw ApiError.Bad("This quest reward is already claimed");
                if (Done(s, q.Player, quest) < quest.quantity) throw ApiError.Bad("This quest is not finished yet");
                q.Player.Claimed.Add("referral:" + quest.id);
                return ServerState.GiftList(new[] { s.Give(q.Player, quest.item, quest.amount) });
            });
            r.Get("/v1/referral/link", q => $"petopia://referral?code={q.Query("code")}", auth: false);

            r.Post("/v1/gift-code/claim", q =>
            {
                string code = (q.Str("code") ?? "").Trim().ToUpperInvariant();
                if (code != GiftCode) throw ApiError.Bad("Invalid gift code");
                if (!q.Player.Claimed.Add("giftcode:" + code)) throw ApiError.Bad("This gift code has already been used");
                return ServerState.GiftList(new[] { s.Give(q.Player, Items.Gem, 100), s.Give(q.Player, Items.Gold, 1000) });
            });

            // ---- small services ----
            r.Get("/v1/health", q => true, auth: false);
            r.Get("/v1/utc-time", q => ServerState.Now, auth: false);
            r.Get("/v1/item/{itemId}", q =>
            {
                int id = int.TryParse(q.Route("itemId"), out var v) ? v : 0;
                string name = Items.Name(id);
                return name == null ? null : new JObject { ["ItemID"] = id.ToString(), ["Name"] = name, ["Description"] = name + " used across Petopia.", ["Type"] = "item", ["IdPackageItem"] = "" };
            });
            // The cheat panel of development builds: adds the item, equipment and hero it names to the player.
            r.Post("/v1/cheat", q =>
            {
                if (int.TryParse(q.Str("item_id"), out var item)) s.Give(q.Player, item, q.Int("item_value"), q.Int("item_rarity"));
                if (int.TryParse(q.Str("equipment_id"), out var equip)) s.Give(q.Player, equip, Math.Max(1, q.Int("equipment_value")), q.Int("equipment_rarity"));
                if (int.TryParse(q.Str("hero_id"), out var hero)) s.Give(q.Player, hero, 1);
                return s.MyInfo(q.Player);
            });
            // Tracking batches: every event is stored; the count is there for checks.
            r.Post("/v1/tracking/logs", q =>
            {
                var events = q.Token("events") as JArray ?? throw ApiError.Bad("'events' is required");
                if (string.IsNullOrEmpty(q.Str("checksum"))) throw ApiError.Bad("'checksum' is required");
                foreach (var e in events.OfType<JObject>()) s.TrackingLogs.Add(e);
                return events.Count;
            }, auth: false);
            r.Get("/v1/tracking/logs/count", q => s.TrackingLogs.Count, auth: false);
            // The farm side game: each status call is counted per player.
            r.Post("/v1/farm/{action}", q =>
            {
                string action = q.Route("action");
                if (!new[] { "plant-apple", "export-products", "fruit-status", "store-status", "food-status" }.Contains(action)) throw ApiError.NotFound("Unknown farm action");
                q.Player.AddCount("farm:" + action);
                return new JObject { ["action"] = action, ["count"] = q.Player.Count("farm:" + action) };
            });
            r.Get("/v1/mirai-hub/listing/{listingId}", q => new JObject
            {
                ["id"] = q.Route("listingId"), ["listingId"] = int.TryParse(q.Route("listingId"), out var l) ? l : 0, ["amount"] = 5e18,
                ["item"] = new JObject { ["metadata"] = new JObject { ["name"] = "Diamond pack", ["attributes"] = new JArray(
                    new JObject { ["trait_type"] = "type", ["value"] = "diamond" }, new JObject { ["trait_type"] = "amount", ["value"] = "100" }) } },
            });
            // Matchmaking and its socket are not served here; no match exists.
            r.Get("/v1/match/{matchId}", q => throw ApiError.NotFound("Match not found"));
            r.Post("/v1/match/validate-token", q => throw ApiError.Bad("Invalid match token"));
        }

        private static Player ByMirai(ServerState s, string token) => s.Players.Values.FirstOrDefault(p => p.mirai_id == ServerState.MiraiIdOf(token));

        private static int Invited(ServerState s, Player p) => s.Players.Values.Count(x => x.ref_from_user_id == p.id.ToString());

        // The "Referral" quests are the inviter's milestones (players invited); the others are the invited player's own quests.
        private class RefQuest { public string id, type, text; public int quantity, item, amount; }

        private static readonly RefQuest[] ReferralQuests =
        {
            new RefQuest { id = "ref-1", type = "Referral", text = "Invite 1 friend", quantity = 1, item = Items.Gem, amount = 50 },
            new RefQuest { id = "ref-3", type = "Referral", text = "Invite 3 friends", quantity = 3, item = Items.Gem, amount = 200 },
            new RefQuest { id = "ref-5", type = "Referral", text = "Invite 5 friends", quantity = 5, item = Items.Gem, amount = 400 },
            new RefQuest { id = "ref-10", type = "Referral", text = "Invite 10 friends", quantity = 10, item = Items.Gem, amount = 1000 },
            new RefQuest { id = "ref-play", type = "Campaign", text = "Finish 3 campaign games", quantity = 3, item = Items.Gold, amount = 500 },
        };

        private static int Done(ServerState s, Player p, RefQuest x) => x.type == "Referral" ? Invited(s, p) : p.Count("games");

        private static JObject ReferralQuestJson(ServerState s, Player p, RefQuest x)
        {
            int done = Math.Min(Done(s, p, x), x.quantity);
            bool claimed = p.Claimed.Contains("referral:" + x.id);
            return new JObject
            {
                ["id"] = x.id, ["can_claim"] = done >= x.quantity, ["claimed"] = claimed, ["ingame_event"] = "invite_friend", ["processed"] = done,
                ["quantity"] = x.quantity, ["data_event"] = "referral", ["type"] = x.type,
                ["data"] = new JObject
                {
                    ["quest_id"] = x.id, ["type"] = x.type, ["description_vi"] = x.text, ["description_eng"] = x.text, ["ingame_event"] = "invite_friend",
                    ["data_event"] = "referral", ["process"] = x.quantity,
                    ["items"] = new JArray(new JObject { ["id"] = x.item.ToString(), ["value"] = x.amount, ["rarity"] = 0 }),
                },
            };
        }
    }
}
