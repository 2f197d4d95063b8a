// Stand-in for the game server's hero rental (the game's Game.Runtime.ApiRenting): leasing NFT heroes on the market or
// to one player, renting, declining, cancelling and recalling, with the contracts kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    // A hero contract: listed on the market, offered to one player, or rented.
    public class RentContract
    {
        public int id, hero_id, owner_id, renter_id, period_time, profit_owner;
        public string state; // Listing, Offer, Rented
        public long expired_at, end_at;
    }

    // Rules: a player leases a hero of their own that is not their starter hero and not already under a contract, for
    // 1, 7, 14 or 28 days, keeping 0-100 % of the profit. A market listing can be rented by any other player; an offer
    // only by the player it names, who may also decline it. Listings and offers lapse after a day. The owner cancels a
    // listing or offer, or recalls a rented hero; the renter may end a rental early; a rental ends after its days.
    public static class RentingRoutes
    {
        public const long OfferLifetime = 24 * 3600;
        public static readonly int[] Periods = { 1, 7, 14, 28 };

        // The contracts of the server mapped last (tests read them).
        public static Dictionary<int, RentContract> Contracts { get; private set; }

        public static void MapRenting(WebApplication app)
        {
            var r = new Routes(app, GameServerHost.State);
            var s = r.State;
            var contracts = Contracts = new Dictionary<int, RentContract>();

            void Expire()
            {
                long now = ServerState.Now;
                foreach (var c in contracts.Values.ToList())
                {
                    bool over = c.state == "Rented" ? c.end_at <= now : c.expired_at <= now;
                    if (over || !s.Heroes.TryGetValue(c.hero_id, out var h) || h.owner_id != c.owner_id) contracts.Remove(c.id);
                }
            }

            RentContract Find(Req q)
            {
                Expire();
                return contracts.TryGetValue(q.Int("id"), out var c) ? c : throw ApiError.NotFound("This contract no longer exists");
            }

            JObject User(int id)
            {
                if (!s.Players.TryGetValue(id, out var p)) return null;
                return new JObject { ["id"] = p.id, ["name"] = p.DisplayName, ["mirai_id"] = p.mirai_id, ["avatar_code"] = p.extra_data.avatar_code };
            }

            JObject Card(Hero h, RentContract c, string state = null)
            {
                var owner = s.Players[h.owner_id];
                var guild = owner.GuildId != null && s.Guilds.TryGetValue(owner.GuildId, out var g) ? g : null;
                int profit = c?.profit_owner ?? 0;
                return new JObject
                {
                    ["id"] = c?.id ?? 0,
                    ["hero"] = new JObject
                    {
                        ["id"] = h.id, ["ingame_id"] = h.ingame_id, ["nft_id"] = h.id, ["level"] = h.level,
                        ["nft_data"] = new JObject
                        {
                            ["nft_rarity"] = h.rarity,
                            ["stats"] = new JArray(new JObject { ["id"] = 1, ["value"] = 5 * h.rarity }, new JObject { ["id"] = 2, ["value"] = 5 * h.rarity }),
                            ["passive_skill_ids"] = new JArray(12),
                        },
                    },
                    ["state"] = state ?? c?.state ?? "Available",
                    ["period_time"] = c == null ? null : (JToken)c.period_time,
                    ["profit_hero_owner"] = profit,
                    ["profit_hero_renter"] = c == null ? 0 : 100 - profit,
                    ["lessor"] = User(owner.id),
                    ["lessor_guild"] = guild == null ? null : new JObject { ["id"] = guild.id, ["name"] = guild.name, ["guild_symbol"] = guild.symbol },
                    ["renter"] = c == null || c.renter_id == 0 ? null : User(c.renter_id),
                    ["expired_at"] = c?.expired_at ?? 0,
                    ["end_at"] = c?.end_at ?? 0,
                };
            }

            JObject CardOf(RentContract c, string state = null) => Card(s.Heroes[c.hero_id], c, state);

            // The list filter of ApiRenting: heroes / rarities (comma lists, empty = all) and min/max of profit (the
            // viewer's share), hero level and lease days.
            Func<Hero, RentContract, bool> Filter(Req q, Player me)
            {
                List<int> Ids(string key) => (q.Query(key) ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(x => int.TryParse(x, out var v) ? v : throw ApiError.Bad($"'{key}' must list numbers")).ToList();
                bool In(string key, int value) => value >= q.QueryInt(key + "_min", int.MinValue) && value <= q.QueryInt(key + "_max", int.MaxValue);
                var heroes = Ids("heroes");
                var rarities = Ids("rarities");
                return (h, c) => (heroes.Count == 0 || heroes.Contains(h.ingame_id)) && (rarities.Count == 0 || rarities.Contains(h.rarity))
                                 && In("level", h.level)
                                 && (c == null || In("profit", c.owner_id == me.id ? c.profit_owner : 100 - c.profit_owner) && In("period_time", c.period_time));
            }

            RentContract NewContract(Req q, string state, int renterId)
            {
                Expire();
                var hero = s.OwnHero(q.Player, q.Int("hero_id"));
                if (hero.default_own) throw ApiError.Bad("The starter hero cannot be leased");
                if (contracts.Values.Any(c => c.hero_id == hero.id)) throw ApiError.Bad("This hero is already listed or rented");
                int profit = q.Int("profit"), days = q.Int("period_time");
                if (profit < 0 || profit > 100) throw ApiError.Bad("Profit must be between 0 and 100 %");
                if (!Periods.Contains(days)) throw ApiError.Bad("Lease time must be 1, 7, 14 or 28 days");
                var contract = new RentContract
                {
                    id = s.NewId(), hero_id = hero.id, owner_id = q.Player.id, renter_id = renterId, state = state,
                    period_time = days, profit_owner = profit, expired_at = ServerState.Now + OfferLifetime,
                };
                contracts[contract.id] = contract;
                return contract;
            }

            r.Get("/v1/renting/lease", q =>
            {
                Expire();
                var me = q.Player;
                var keep = Filter(q, me);
                var mine = contracts.Values.Where(c => c.owner_id == me.id).OrderBy(c => c.id).ToList();
                var free = s.HeroesOf(me).Where(h => !h.default_own && mine.All(c => c.hero_id != h.id));
                return new JObject
                {
                    ["lease_nfts"] = new JArray(free.Where(h => keep(h, null)).Select(h => Card(h, null))),
                    ["rented_or_listing_nfts"] = new JArray(mine.Where(c => keep(s.Heroes[c.hero_id], c)).Select(c => CardOf(c))),
                };
            });

            r.Get("/v1/renting/market", q =>
            {
                Expire();
                var me = q.Player;
                var keep = Filter(q, me);
                var listed = contracts.Values.Where(c => c.state == "Listing" && keep(s.Heroes[c.hero_id], c)).OrderBy(c => c.id).ToList();
                IEnumerable<RentContract> others = listed.Where(c => c.owner_id != me.id);
                int page = Math.Max(1, q.QueryInt("page", 1)), limit = q.QueryInt("limit", 0);
                if (limit > 0) others = others.Skip((page - 1) * limit).Take(limit);
                return new JObject
                {
                    ["lessor_list"] = new JArray(listed.Where(c => c.owner_id == me.id).Select(c => CardOf(c))),
                    ["market_list"] = new JArray(others.Select(c => CardOf(c))),
                };
            });

            r.Get("/v1/renting/rent", q =>
            {
                Expire();
                var keep = Filter(q, q.Player);
                var mine = contracts.Values.Where(c => c.renter_id == q.Player.id && (c.state == "Rented" || c.state == "Offer") && keep(s.Heroes[c.hero_id], c));
                return new JObject { ["data"] = new JArray(mine.OrderBy(c => c.id).Select(c => CardOf(c))) };
            });

            r.Post("/v1/renting/lease-market", q => CardOf(NewContract(q, "Listing", 0)));

            r.Post("/v1/renting/lease-individual", q =>
            {
                string miraiId = q.Need("renter_mirai_id");
                var renter = s.Players.Values.FirstOrDefault(p => p.mirai_id == miraiId) ?? throw ApiError.NotFound("User not found");
                if (renter.id == q.Player.id) throw ApiError.Bad("You cannot offer a hero to yourself");
                return new JArray(CardOf(NewContract(q, "Offer", renter.id)));
            });

            r.Post("/v1/renting/cancel-listing", q =>
            {
                var c = Find(q);
                if (c.owner_id != q.Player.id) throw ApiError.Bad("This listing is not yours");
                if (c.state == "Rented") throw ApiError.Bad("This hero is rented; recall it instead");
                contracts.Remove(c.id);
                return CardOf(c, "Available");
            });

            r.Post("/v1/renting/recall", q =>
            {
                var c = Find(q);
                if (c.owner_id != q.Player.id) throw ApiError.Bad("This hero is not yours");
                if (c.state != "Rented") throw ApiError.Bad("This hero is not rented");
                contracts.Remove(c.id);
                return CardOf(c, "Available");
            });

            r.Post("/v1/renting/rent", q =>
            {
                var c = Find(q);
                if (c.owner_id == q.Player.id) throw ApiError.Bad("You cannot rent your own hero");
                if (c.state == "Rented") throw ApiError.Bad("This hero is already rented");
                if (c.state == "Offer" && c.renter_id != q.Player.id) throw ApiError.Bad("This offer is for another player");
                c.state = "Rented";
                c.renter_id = q.Player.id;
                c.end_at = ServerState.Now + c.period_time * 24L * 3600;
                return CardOf(c);
            });

            r.Post("/v1/renting/cancel-offer", q =>
            {
                var c = Find(q);
                if (c.state != "Offer" || c.renter_id != q.Player.id) throw ApiError.Bad("There is no such offer for you");
                contracts.Remove(c.id);
                return CardOf(c, "Cancel");
            });

            r.Post("/v1/renting/cancel-renting", q =>
            {
                var c = Find(q);
                if (c.state != "Rented" || c.renter_id != q.Player.id) throw ApiError.Bad("You are not renting this hero");
                contracts.Remove(c.id);
                return CardOf(c, "Cancel");
            });
        }
    }
}
