// Stand-in for the game server's guild side (donations, levels, bosses, quests, seasons) and the world boss.
using System;
using System.Collections.Generic;
using System.Linq;
using Mirai;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class ServerState
    {
        public readonly (int id, string name, int hp, int order)[] WorldBosses = { (1, "Jack", 100000, 1), (2, "Ly", 150000, 2) };
        // Join requests the master answered: (guild, player) -> accepted, and when; players kicked per guild.
        public readonly Dictionary<(string guild, int user), (bool accepted, long at)> JoinAnswers = new Dictionary<(string, int), (bool, long)>();
        public readonly HashSet<(string guild, int user)> Kicked = new HashSet<(string, int)>();
        // When the guild season starts and ends; a test may end it sooner.
        public long SeasonStart = TodayStart - 7 * 86400, SeasonEnd = TodayStart + 21 * 86400;
    }

    // The guilds are Mirai's (one backend, Mirai.GuildTechServer): a guild's name and master, its members (the players
    // holding its seats) and the join requests sent through the SDK are read from there; the game server keeps the rest
    // and writes back what Mirai shows: the master's answers to the requests, a kicked member's seat, the level, the
    // donations in the guild's history, and the season's leaderboard, scored by trophies.
    // An accepted join request lets the player buy a seat (rejected: he may ask again after the request timeout); a kicked
    // player keeps a banned guild profile and cannot come back into that guild.
    // A donation of N gems (or gold) gives N / 10 (N / 100) trophies to the guild, up to the level's daily cap per player.
    public static class GuildRoutes
    {
        public const string SeasonCode = "wb-s1", SeasonBoard = "gs-1";
        public const int WorldBossPlaysPerDay = 5, GuildBossPlaysPerDay = 3, GuildBossHp = 50000, RequestTimeout = 86400;
        // The dungeons the fights are played in: the guild boss's, and the world boss's by boss id (WorldBossDungeon + id).
        public const int GuildBossDungeon = 11001, WorldBossDungeon = 12000;
        // The character the world boss window shows for each boss: the one its fight's map (1002) holds, the Forest Golem.
        public const int WorldBossCharacter = 503001;
        // The guild boss's character (the Forest Golem its dungeon's level spawns), which the boss window renders.
        public const int GuildBossCharacter = 503001;

        private static readonly (int level, int trophies, int gem, int slot, int maxUserDonate)[] Levels = { (1, 0, 0, 10, 100), (2, 500, 100, 15, 150), (3, 1500, 300, 20, 200) };
        private static readonly (string item, int quantity)[] DonateConfig = { (Items.Gem.ToString(), 10), (Items.Gold.ToString(), 100) };

        public static void Map(Routes r)
        {
            var s = r.State;
            GuildTechServer.Gate = s;
            GuildTechServer.Board(SeasonBoard, "Season 1", id => s.Guilds.TryGetValue(id, out var g) ? g.trophy : 0);

            r.Get("/v1/guild/{guildId}", q => GuildJson(s, GuildOf(s, q.Player, q.Route("guildId")), q.Player));
            r.Post("/v1/guild/update", q =>
            {
                var g = Master(s, q.Player, q.Need("guild_id"));
                g.description = q.Str("description") ?? g.description;
                g.symbol = q.Str("guild_symbol") ?? g.symbol;
                return GuildJson(s, g);
            });
            r.Get("/v1/guild/{guildId}/config", q => new JObject
            {
                ["donate_config"] = new JArray(DonateConfig.Select(d => new JObject { ["item_id"] = d.item, ["quantity"] = d.quantity, ["trophies"] = 1 })),
                ["level_up_config"] = new JArray(Levels.Select(LevelJson)),
            });
            r.Get("/v1/guild/{guildId}/members", q =>
            {
                var g = GuildOf(s, q.Player, q.Route("guildId"));
                if (q.QueryBool("is_office_page") == true) CheckMember(s, q.Player, g);
                return new JArray(g.Members.Where(s.Players.ContainsKey).Select(id => s.Players[id]).Select(p =>
                {
                    var card = s.UserCard(p);
                    return new JObject { ["id"] = p.id, ["role"] = p.GuildRole, ["user_id"] = p.id, ["trophy"] = p.GuildTrophy, ["is_banned"] = false, ["user"] = new JObject { ["id"] = p.id, ["name"] = p.name, ["extraData"] = card["extra_data"] } };
                }));
            });
            r.Get("/v1/guild/{guildId}/members/{memberId}", q =>
            {
                var g = GuildOf(s, q.Player, q.Route("guildId"));
                var m = s.PlayerById(q.RouteInt("memberId"));
                if (m.GuildId != g.id) throw ApiError.NotFound("This player is not in the guild");
                return new JObject
                {
                    ["can_kick"] = q.Player.GuildId == g.id && q.Player.GuildRole == "GUILD_MASTER" && m != q.Player,
                    ["user"] = new JObject { ["id"] = m.id, ["name"] = m.name, ["mirai_id"] = m.mirai_id, ["guest_id"] = m.guest_id, ["is_banned"] = false, ["gold"] = m.gold, ["energy"] = m.energy, ["extra_data"] = new JObject { ["avatar_code"] = m.extra_data.avatar_code } },
                    ["trophies_check"] = new JObject { ["day_check"] = 7, ["amount"] = m.GuildTrophy },
                };
            });
            r.Post("/v1/guild/donate", q =>
            {
                var g = GuildOf(s, q.Player, q.Need("guild_id"));
                CheckMember(s, q.Player, g);
                string item = q.Need("item_id");
                int amount = q.Int("amount");
                var config = DonateConfig.FirstOrDefault(d => d.item == item);
                if (config.item == null) throw ApiError.Bad("This item cannot be donated");
                if (amount <= 0) throw ApiError.Bad("A donation must be more than 0");
                int trophies = amount / config.quantity;
                if (trophies == 0) throw ApiError.Bad($"Donate at least {config.quantity}");
                var p = q.Player;
                if (p.DonateDate < ServerState.TodayStart) p.DonatedToday = 0;
                if (p.DonatedToday + trophies > Level(g).maxUserDonate) throw ApiError.Bad("You have reached today's donation limit");
                s.Spend(p, int.Parse(item), amount);
                g.trophy += trophies;
                if (item == Items.Gem.ToString()) g.gem_donated += amount; else g.coin_donated += amount;
                p.GuildTrophy += trophies;
                p.DonatedToday += trophies;
                p.DonateDate = ServerState.Now;
                GuildTechServer.GameEvent(g.id, p.mirai_id, "donate", new { item_id = item, amount });
                var json = GuildJson(s, g);
                ((JObject)json["extra_data"])["donate"] = new JObject { ["date"] = p.DonateDate, ["trophy_amount"] = p.DonatedToday };
                return json;
            });
            r.Post("/v1/guild/upgrade-level", q =>
            {
                var g = Master(s, q.Player, q.Need("guild_id"));
                var next = Levels.FirstOrDefault(l => l.level == g.level + 1);
                if (next.level == 0) throw ApiError.Bad("The guild is at the highest level");
                if (g.trophy < next.trophies) throw ApiError.Bad($"The guild needs {next.trophies} trophies");
                s.Spend(q.Player, Items.Gem, next.gem);
                g.level++;
                GuildTechServer.SetMetadata(g.id, "level", g.level);
                return GuildJson(s, g);
            });
            r.Post("/v1/guild/kick", q =>
            {
                var g = Master(s, q.Player, q.Need("guild_id"));
                var m = s.PlayerById(q.Int("user_id"));
                if (m == q.Player) throw ApiError.Bad("You cannot kick yourself");
                if (m.GuildId != g.id) throw ApiError.Bad("This player is not in the guild");
                var profile = (JObject)s.MyInfo(m)["user_guild_profile"];
                profile["is_banned"] = true;
                profile["extra_data"]["kick_reason"] = q.Str("reason");
                m.user_guild_profile = profile;
                s.Kicked.Add((g.id, m.id));
                Leave(g, m);
                GuildTechServer.Kick(g.id, m.mirai_id);
                GuildTechServer.GameEvent(g.id, m.mirai_id, "kick");
                return true;
            });
            r.Get("/v1/guild/{guildId}/join-requests", q =>
            {
                var g = GuildOf(s, q.Player, q.Route("guildId"));
                int page = Math.Max(1, q.QueryInt("page", 1)), limit = Math.Max(1, q.QueryInt("limit", 100));
                var users = Requesters(s, g).ToList();
                return new JObject
                {
                    ["total"] = users.Count,
                    ["users"] = new JArray(users.Skip((page - 1) * limit).Take(limit).Select(p => new JObject
                    {
                        ["id"] = p.id, ["name"] = p.name, ["mirai_id"] = p.mirai_id, ["join_date"] = ServerState.Now,
                        ["extra_data"] = new JObject { ["nickname"] = p.extra_data.nickname, ["avatar_code"] = p.extra_data.avatar_code, ["leaderboard_intro"] = p.extra_data.leaderboard_intro },
                    })),
                };
            });
            r.Post("/v1/guild/join-requests/approve", q =>
            {
                var g = Master(s, q.Player, q.Need("guild_id"));
                var m = Requester(s, g, q.Int("user_id"));
                if (m.GuildId != null) throw ApiError.Bad("This player is already in a guild");
                GuildTechServer.Answer(g.id, m.mirai_id, true);
                GuildTechServer.GameEvent(g.id, m.mirai_id, "approve");
                s.JoinAnswers[(g.id, m.id)] = (true, ServerState.Now);
                return true;
            });
            r.Post("/v1/guild/join-requests/reject", q =>
            {
                var g = Master(s, q.Player, q.Need("guild_id"));
                var m = Requester(s, g, q.Int("user_id"));
                GuildTechServer.Answer(g.id, m.mirai_id, false);
                s.JoinAnswers[(g.id, m.id)] = (false, ServerState.Now);
                return true;
            });
            // No request: no state. Pending, accepted, or rejected with the seconds left before asking again.
            r.Get("/v1/guild/{guildId}/join-requests/me", q =>
            {
                var g = GuildOf(s, q.Player, q.Route("guildId"));
                bool answered = s.JoinAnswers.TryGetValue((g.id, q.Player.id), out var answer);
                string status = Requesters(s, g).Contains(q.Player) ? "pending" : !answered ? null : answer.accepted ? "accepted" : "rejected";
                long remain = status == "rejected" ? Math.Max(0, answer.at + RequestTimeout - ServerState.Now) : 0;
                return new JObject
                {
                    ["state"] = status == null ? null : new JObject { ["status"] = status, ["user_id"] = q.Player.id, ["created_at"] = answer.at, ["updated_at"] = answer.at, ["remain_time"] = remain },
                };
            });

            // ---- guild quests: done today -> claimable once a day; the guild gets the trophies ----
            r.Get("/v1/guild/{guildId}/quests", q =>
            {
                var g = GuildOf(s, q.Player, q.Route("guildId"));
                CheckMember(s, q.Player, g);
                return new JArray(GuildQuests.Select(x =>
                {
                    int done = Math.Min(x.quantity, GuildQuestProgress(q.Player, x.id));
                    bool claimed = q.Player.Claimed.Contains($"guildquest:{x.id}:{ServerState.Today}");
                    return new JObject
                    {
                        ["id"] = x.id, ["claimed"] = claimed, ["processed"] = done, ["quantity"] = x.quantity, ["ingame_event"] = x.id, ["data_event"] = "guild", ["can_claim"] = !claimed && done >= x.quantity,
                        ["data"] = new JObject
                        {
                            ["id"] = x.id, ["quest_id"] = x.id, ["description_vi"] = x.text, ["description_eng"] = x.text, ["item_id"] = Items.Gem.ToString(), ["item_value"] = 30, ["item_rarity"] = 0,
                            ["equipment_id"] = "", ["equipment_value"] = 0, ["equipment_rarity"] = 0, ["quantity"] = x.quantity, ["trophies"] = 5, ["event_quantity"] = x.quantity,
                            ["ingame_event"] = x.id, ["data_event"] = "guild", ["type"] = "Guild",
                        },
                    };
                }));
            });
            r.Post("/v1/guild/quests/claim", q =>
            {
                var g = GuildOf(s, q.Player, q.Need("guild_id"));
                CheckMember(s, q.Player, g);
                var x = GuildQuests.FirstOrDefault(gq => gq.id == q.Str("quest_id"));
                if (x.id == null) throw ApiError.NotFound("Quest not found");
                if (GuildQuestProgress(q.Player, x.id) < x.quantity) throw ApiError.Bad("This quest is not finished yet");
                if (!q.Player.Claimed.Add($"guildquest:{x.id}:{ServerState.Today}")) throw ApiError.Bad("This quest is already claimed");
                s.Give(q.Player, Items.Gem, 30);
                g.trophy += 5;
                q.Player.GuildTrophy += 5;
                return true;
            });

            // ---- guild boss: 3 fights a day per player; damage lowers the boss's hp and ranks the members ----
            r.Get("/v1/guild/{guildId}/bosses", q =>
            {
                var g = GuildOf(s, q.Player, q.Route("guildId"));
                CheckMember(s, q.Player, g);
                int hp = g.BossHp.TryGetValue(1, out var h) ? h : GuildBossHp;
                var top = Damage(g, 1).OrderByDescending(kv => kv.Value).FirstOrDefault();
                return new JObject
                {
                    ["guild_boss"] = new JArray(new JObject
                    {
                        ["id"] = 1, ["guild_id"] = g.id, ["dungeon_id"] = GuildBossDungeon, ["hp"] = hp, ["date"] = ServerState.TodayStart, ["latest"] = true, ["no"] = 1, ["time_remain"] = ServerState.TodayStart + 86400 - ServerState.Now,
                        ["extra_data"] = new JObject
                        {
                            ["max_hp"] = GuildBossHp, ["boss_id"] = "gb-1", ["reset_at"] = ServerState.TodayStart + 86400, ["lock_description"] = "", ["level_unlock"] = 1,
                            ["top"] = top.Key == 0 ? null : new JObject { ["user_id"] = top.Key, ["user_name"] = s.Players.TryGetValue(top.Key, out var tp) ? tp.DisplayName : "", ["total_damage"] = top.Value, ["user_avatar"] = tp?.extra_data.avatar_code },
                        },
                    }),
                    ["guild_boss_play_count"] = new JObject { ["data"] = new JArray(new JObject { ["guild_boss_id"] = 1, ["count"] = q.Player.Count("guildboss:" + ServerState.Today) }) },
                    ["boss_datas"] = new JArray(new JObject { ["id"] = "gb-1", ["boss_name"] = "Jack", ["boss_id"] = "gb-1", ["unlock_level_guild"] = 1, ["boss_banner"] = "", ["limit_per_day"] = GuildBossPlaysPerDay, ["in_game_guild_boss_i_d"] = GuildBossCharacter }),
                };
            });
            r.Get("/v1/guild/{guildId}/bosses/{dungeonId}/leaderboard", q =>
            {
                var g = GuildOf(s, q.Player, q.Route("guildId"));
                int dungeon = q.RouteInt("dungeonId");
                return new JObject
                {
                    ["leaderboard"] = new JArray(Damage(g, dungeon).Where(kv => s.Players.ContainsKey(kv.Key)).OrderByDescending(kv => kv.Value).ThenBy(kv => kv.Key).Select((kv, i) => new JObject
                    {
                        ["guild_id"] = g.id, ["total_damage"] = kv.Value, ["rank"] = i + 1,
                        ["user"] = new JObject { ["id"] = kv.Key, ["name"] = s.Players[kv.Key].DisplayName, ["extra_data"] = new JObject { ["avatar_code"] = s.Players[kv.Key].extra_data.avatar_code } },
                    })),
                    ["reward_config"] = new JArray(new JObject { ["id"] = "gbr-1", ["rank"] = new JObject { ["from"] = 1, ["to"] = 3 }, ["trophies"] = 10, ["bossID"] = "gb-1", ["rewards"] = new JArray(new JObject { ["id"] = Items.Gem.ToString(), ["value"] = 50, ["rarity"] = 0 }) }),
                    ["boss_config"] = new JObject
                    {
                        ["id"] = "gb-1", ["boss_name"] = "Jack", ["boss_id"] = "gb-1", ["hp"] = GuildBossHp, ["atk"] = 100, ["unlock_level_guild"] = 1, ["reset_time__day"] = 1, ["boss_banner"] = "",
                        ["dungeon_id"] = dungeon, ["limit_per_day"] = GuildBossPlaysPerDay, ["kill_boss_items"] = new JArray(), ["kill_boss_equipments"] = new JArray(), ["kill_boss_trophies"] = 50,
                    },
                };
            });
            r.Post("/v1/guild/boss/start", q =>
            {
                if (q.Player.GuildId == null) throw ApiError.Bad("Join a guild first");
                string key = "guildboss:" + ServerState.Today;
                if (q.Player.Count(key) >= GuildBossPlaysPerDay) throw ApiError.Bad("No guild boss fight left today");
                q.Player.AddCount(key);
                var game = new GameSession { id = s.NewId(), user_id = q.Player.id, kind = "guildboss", dungeon_id = q.Int("dungeon_id") };
                s.Games[game.id] = game;
                return new JObject { ["id"] = game.id, ["damage"] = 0, ["ended"] = false, ["extra_data"] = new JObject(), ["guild_boss_id"] = 1, ["guild_id"] = q.Player.GuildId, ["user_id"] = q.Player.id };
            });
            r.Post("/v1/guild/boss/end", q =>
            {
                var game = OpenGame(s, q.Player, q.Int("game_id"), "guildboss");
                int damage = q.Int("damage");
                if (damage < 0) throw ApiError.Bad("Invalid damage");
                var g = s.Guilds[q.Player.GuildId ?? throw ApiError.Bad("Join a guild first")];
                game.ended = true;
                game.damage = damage;
                g.BossHp[1] = Math.Max(0, (g.BossHp.TryGetValue(1, out var hp) ? hp : GuildBossHp) - damage);
                var dmg = Damage(g, game.dungeon_id);
                dmg[q.Player.id] = (dmg.TryGetValue(q.Player.id, out var d) ? d : 0) + damage;
                return new JObject { ["id"] = game.id, ["guild_id"] = g.id, ["user_id"] = q.Player.id, ["extra_data"] = new JObject(), ["damage"] = damage, ["guild_boss_id"] = 1, ["ended"] = true };
            });

            // ---- guild seasons: guilds ranked by trophies, players by the trophies they brought ----
            r.Get("/v1/guild-season", q => new JArray(new JObject
            {
                ["id"] = 1, ["time_start"] = DateTimeOffset.FromUnixTimeSeconds(s.SeasonStart).UtcDateTime, ["time_end"] = DateTimeOffset.FromUnixTimeSeconds(s.SeasonEnd).UtcDateTime, ["description"] = "Bring trophies to your guild.",
                ["name"] = "Season 1", ["reward_fiat"] = 100, ["leaderboard_id"] = SeasonBoard,
            }));
            r.Get("/v1/guild-season/{seasonId}/leaderboard", q =>
            {
                if (q.RouteInt("seasonId") != 1) throw ApiError.NotFound("Season not found");
                int offset = Math.Max(0, q.QueryInt("offset", 0)), limit = Math.Max(1, q.QueryInt("limit", 10));
                bool guilds = (q.Query("tab") ?? "").IndexOf("guild", StringComparison.OrdinalIgnoreCase) >= 0;
                var rows = guilds
                    ? s.Guilds.Values.Where(g => g.Members.Count > 0).OrderByDescending(g => g.trophy).ThenBy(g => g.id, StringComparer.Ordinal)
                        .Select((g, i) => ActivityRow(s, i + 1, g.trophy, g, s.Players.TryGetValue(g.owner_id, out var o) ? o : null)).ToList()
                    : s.Players.Values.Where(p => p.GuildId != null).OrderByDescending(p => p.GuildTrophy).ThenBy(p => p.id)
                        .Select((p, i) => ActivityRow(s, i + 1, p.GuildTrophy, s.Guilds[p.GuildId], p)).ToList();
                var mine = rows.FirstOrDefault(x => guilds ? (string)x["guild"]["id"] == q.Player.GuildId : (int?)x["user"]?["id"] == q.Player.id);
                return new JObject { ["total"] = rows.Count, ["data"] = new JArray(rows.Skip(offset).Take(limit)), ["player"] = mine };
            });

            // ---- world boss: 5 fights a day (5 energy each); damage lowers the boss's hp and ranks players and guilds ----
            r.Get("/v1/world-boss/season", q => new JObject
            {
                ["season"] = new JObject
                {
                    ["id"] = 1, ["code"] = SeasonCode, ["time_start"] = ServerState.TodayStart - 86400, ["time_end"] = s.EventsEnd,
                    ["show_time_start"] = ServerState.TodayStart - 86400, ["show_time_end"] = ServerState.TodayStart + 7 * 86400, ["play_cost_item"] = Items.Energy.ToString(), ["play_cost_item_amount"] = 5,
                },
            });
            r.Get("/v1/world-boss", q =>
            {
                if (q.Query("code") != SeasonCode) throw ApiError.NotFound("Season not found");
                return new JObject
                {
                    ["current_bosses"] = new JArray(s.WorldBosses.Select(b =>
                    {
                        var top = WbDamage(s, b.id).OrderByDescending(kv => kv.Value.damage).FirstOrDefault();
                        return new JObject
                        {
                            ["id"] = b.id, ["dungeon_id"] = WorldBossDungeon + b.id, ["hp"] = s.WorldBossHp[b.id], ["date"] = (int)ServerState.TodayStart, ["latest"] = true, ["no"] = 1, ["order"] = b.order,
                            ["code"] = SeasonCode, ["time_remain"] = (int)(ServerState.TodayStart + 86400 - ServerState.Now), ["is_dead"] = s.WorldBossHp[b.id] <= 0,
                            ["extra_data"] = new JObject
                            {
                                ["max_hp"] = b.hp, ["boss_id"] = b.id, ["reset_at"] = (int)(ServerState.TodayStart + 86400), ["boss_name"] = b.name, ["limit_per_day"] = WorldBossPlaysPerDay,
                                ["top"] = top.Key == 0 ? null : new JObject { ["user_id"] = top.Key, ["user_name"] = s.Players.TryGetValue(top.Key, out var tp) ? tp.DisplayName : "", ["total_damage"] = top.Value.damage },
                            },
                        };
                    })),
                    ["all_boss"] = new JArray(s.WorldBosses.Select(b => new JObject
                    {
                        ["id"] = b.id, ["boss_name"] = b.name, ["code"] = SeasonCode, ["hp"] = b.hp, ["reset_time_day"] = 1, ["boss_banner"] = "", ["dungeon_i_d"] = WorldBossDungeon + b.id,
                        ["limit_per_day"] = WorldBossPlaysPerDay, ["buff_time"] = 0, ["lock_description"] = "", ["order"] = b.order, ["in_game_world_boss_id"] = WorldBossCharacter,
                    })),
                    ["user_data"] = new JObject { ["date"] = ServerState.TodayStart, ["count"] = q.Player.Count("worldboss:" + ServerState.Today) },
                };
            });
            r.Post("/v1/world-boss/start", q =>
            {
                if (q.Str("season_code") != SeasonCode) throw ApiError.NotFound("Season not found");
                var boss = WorldBoss(s, q.Int("boss_id"));
                if (s.WorldBossHp[boss.id] <= 0) throw ApiError.Bad("This boss is already defeated");
                string key = "worldboss:" + ServerState.Today;
                if (q.Player.Count(key) >= WorldBossPlaysPerDay) throw ApiError.Bad("No world boss fight left today");
                s.Spend(q.Player, Items.Energy, 5);
                q.Player.AddCount(key);
                var game = new GameSession { id = s.NewId(), user_id = q.Player.id, kind = "worldboss", boss_id = boss.id };
                s.Games[game.id] = game;
                return WbGameJson(game);
            });
            r.Post("/v1/world-boss/end", q =>
            {
                var game = OpenGame(s, q.Player, q.Int("game_id"), "worldboss");
                int damage = q.Int("damage");
                if (damage < 0) throw ApiError.Bad("Invalid damage");
                game.ended = true;
                game.damage = damage;
                game.hero_id = q.Int("hero_id");
                s.WorldBossHp[game.boss_id] = Math.Max(0, s.WorldBossHp[game.boss_id] - damage);
                var dmg = WbDamage(s, game.boss_id);
                dmg[q.Player.id] = ((dmg.TryGetValue(q.Player.id, out var d) ? d.damage : 0) + damage, game.hero_id);
                return WbGameJson(game);
            });
            r.Get("/v1/world-boss/{bossId}/leaderboard/personal", q =>
            {
                var ranks = WbPersonal(s, WorldBoss(s, q.RouteInt("bossId")).id);
                return new JObject { ["ranks"] = new JArray(ranks), ["userRank"] = ranks.FirstOrDefault(x => (int)x["user_id"] == q.Player.id) };
            });
            r.Get("/v1/world-boss/{bossId}/leaderboard/guild", q =>
            {
                var ranks = WbGuilds(s, WorldBoss(s, q.RouteInt("bossId")).id);
                return new JObject { ["ranks"] = new JArray(ranks), ["guildRank"] = ranks.FirstOrDefault(x => (string)x["guild_id"] == q.Player.GuildId) };
            });
            r.Get("/v1/world-boss/{bossId}/reward/personal", q =>
            {
                int boss = WorldBoss(s, q.RouteInt("bossId")).id;
                var mine = WbPersonal(s, boss).FirstOrDefault(x => (int)x["user_id"] == q.Player.id);
                int heroId = mine == null ? 0 : (int)mine["hero_id"];
                var hero = s.Heroes.TryGetValue(heroId, out var h) && h.owner_id == q.Player.id ? h : s.HeroesOf(q.Player).FirstOrDefault();
                return new JObject
                {
                    ["show_claim"] = mine != null && !q.Player.Claimed.Contains("wb-personal:" + boss), ["rank"] = mine == null ? 0 : (int)mine["rank"],
                    ["reward"] = mine?["reward"], ["user_data"] = new JObject { ["hero"] = hero == null ? null : s.HeroJson(hero) },
                };
            });
            r.Get("/v1/world-boss/{bossId}/reward/guild", q =>
            {
                int boss = WorldBoss(s, q.RouteInt("bossId")).id;
                var mine = q.Player.GuildId == null ? null : WbGuilds(s, boss).FirstOrDefault(x => (string)x["guild_id"] == q.Player.GuildId);
                return new JObject
                {
                    ["show_claim"] = mine != null && !q.Player.Claimed.Contains("wb-guild:" + boss), ["rank"] = mine == null ? 0 : (int)mine["rank"],
                    ["guild_data"] = mine?["guild"], ["reward"] = mine == null ? null : new JObject { ["trophies"] = mine["reward"]["trophies"] },
                };
            });
            r.Post("/v1/world-boss/reward/personal/claim", q =>
            {
                int boss = WorldBoss(s, q.Int("boss_id")).id;
                var mine = WbPersonal(s, boss).FirstOrDefault(x => (int)x["user_id"] == q.Player.id) ?? throw ApiError.Bad("You have not fought this boss");
                if (!q.Player.Claimed.Add("wb-personal:" + boss)) throw ApiError.Bad("This reward is already claimed");
                s.Give(q.Player, Items.Gem, (int)mine["rank"] == 1 ? 300 : 100);
                s.Give(q.Player, Items.GuildTrophy, (int)mine["reward"]["trophies"]);
                return true;
            });
            r.Post("/v1/world-boss/reward/guild/claim", q =>
            {
                int boss = WorldBoss(s, q.Int("boss_id")).id;
                var mine = (q.Player.GuildId == null ? null : WbGuilds(s, boss).FirstOrDefault(x => (string)x["guild_id"] == q.Player.GuildId)) ?? throw ApiError.Bad("Your guild has not fought this boss");
                if (!q.Player.Claimed.Add("wb-guild:" + boss)) throw ApiError.Bad("This reward is already claimed");
                s.Give(q.Player, Items.GuildTrophy, (int)mine["reward"]["trophies"]);
                return true;
            });
        }

        private static readonly (string id, string text, int quantity)[] GuildQuests = { ("gq-donate", "Donate to your guild", 1), ("gq-boss", "Fight the guild boss", 1) };

        private static int GuildQuestProgress(Player p, string id)
            => id == "gq-donate" ? (p.DonateDate >= ServerState.TodayStart && p.DonatedToday > 0 ? 1 : 0) : p.Count("guildboss:" + ServerState.Today);

        // The guild as Mirai holds it, with the game server's record of it: its master is the player of the Mirai owner, its
        // members the players holding its seats (but those kicked from it).
        private static GuildRecord GuildOf(ServerState s, Player caller, string id)
        {
            if (string.IsNullOrEmpty(id)) throw ApiError.Bad("'guild_id' is required");
            var mirai = GuildTechServer.Guild(id) ?? throw ApiError.NotFound("Guild not found");
            if (!s.Guilds.TryGetValue(id, out var g)) s.Guilds[id] = g = new GuildRecord { id = id };
            g.owner_id = PlayerOfMirai(s, mirai.owner.userId)?.id ?? 0;
            var seats = GuildTechServer.Seats(id);
            foreach (var p in g.Members.Select(s.PlayerById).Where(p => !seats.Contains(p.mirai_id)).ToList()) Leave(g, p);
            foreach (var p in seats.Select(u => PlayerOfMirai(s, u)).Where(p => p != null && p.GuildId != g.id && !s.Kicked.Contains((g.id, p.id)))) Join(s, g, p);
            return g;
        }

        // The caller's guild as Mirai holds his seat, seen on each of his calls (Routes): he joins the guild of his seat and
        // leaves the one he no longer holds a seat in.
        public static void Sync(ServerState s, Player p)
        {
            string seat = p.mirai_id == null ? null : GuildTechServer.GuildOfUser(p.mirai_id);
            if (seat != p.GuildId) GuildOf(s, p, seat ?? p.GuildId);
        }

        private static Player PlayerOfMirai(ServerState s, string miraiId) => s.Players.Values.FirstOrDefault(p => p.mirai_id == miraiId);

        // The players whose request to join the guild, sent through Mirai, waits for the master's answer.
        private static IEnumerable<Player> Requesters(ServerState s, GuildRecord g)
            => GuildTechServer.Requests(g.id).Where(r => r.status == "pending").Select(r => PlayerOfMirai(s, r.user)).Where(p => p != null);

        private static void Join(ServerState s, GuildRecord g, Player p)
        {
            if (p.GuildId != null && s.Guilds.TryGetValue(p.GuildId, out var old)) Leave(old, p);
            p.GuildId = g.id;
            p.GuildRole = p.id == g.owner_id ? "GUILD_MASTER" : "MEMBER";
            p.JoinedGuildAt = ServerState.Now;
            p.GuildTrophy = 0;
            g.Members.Add(p.id);
        }

        private static void Leave(GuildRecord g, Player p)
        {
            g.Members.Remove(p.id);
            p.GuildId = p.GuildRole = null;
        }

        private static void CheckMember(ServerState s, Player p, GuildRecord g)
        {
            if (s.Kicked.Contains((g.id, p.id))) throw ApiError.Bad("You have been kicked from this guild");
            if (p.GuildId != g.id) throw ApiError.Bad("You are not a member of this guild");
        }

        private static GuildRecord Master(ServerState s, Player p, string guildId)
        {
            var g = GuildOf(s, p, guildId);
            if (p.GuildId != g.id || p.GuildRole != "GUILD_MASTER") throw ApiError.Bad("Only the guild master can do this");
            return g;
        }

        private static Player Requester(ServerState s, GuildRecord g, int userId)
            => Requesters(s, g).FirstOrDefault(p => p.id == userId) ?? throw ApiError.NotFound("No such join request");

        private static (int level, int trophies, int gem, int slot, int maxUserDonate) Level(GuildRecord g) => Levels.First(l => l.level == g.level);

        private static JObject LevelJson((int level, int trophies, int gem, int slot, int maxUserDonate) l) => new JObject
        {
            ["level"] = l.level, ["trophies"] = l.trophies, ["gem"] = l.gem, ["slot"] = l.slot, ["quest"] = 2, ["boss"] = 1, ["bossTicket"] = 3,
            ["max_trophies_user_donate"] = l.maxUserDonate, ["max_trophies_perDay"] = l.maxUserDonate * l.slot,
        };

        // The boss tickets are the viewer's: the guild boss fights he has left today.
        private static JObject GuildJson(ServerState s, GuildRecord g, Player viewer = null)
        {
            int used = viewer != null && viewer.GuildId == g.id ? Math.Min(GuildBossPlaysPerDay, viewer.Count("guildboss:" + ServerState.Today)) : 0;
            var owner = s.Players.TryGetValue(g.owner_id, out var o) ? o : null;
            var next = Levels.FirstOrDefault(l => l.level == g.level + 1);
            int rank = s.Guilds.Values.Count(x => x.trophy > g.trophy) + 1;
            return new JObject
            {
                ["id"] = g.id, ["name"] = g.name, ["guild_mirai_id"] = g.id, ["owner_id"] = g.owner_id, ["trophy"] = g.trophy, ["coin_donated"] = g.coin_donated, ["gem_donated"] = g.gem_donated,
                ["rank"] = rank, ["level"] = g.level, ["member_count"] = g.Members.Count, ["slot"] = Level(g).slot,
                ["extra_data"] = new JObject { ["rank"] = rank, ["image"] = g.image, ["guild_symbol"] = g.symbol, ["description"] = g.description, ["contract_address"] = "" },
                ["boss_ticket"] = new JObject { ["total"] = GuildBossPlaysPerDay, ["used"] = used }, ["owner"] = owner == null ? null : new JObject { ["id"] = owner.id, ["name"] = owner.DisplayName },
                ["next_level"] = next.level == 0 ? null : LevelJson(next),
                ["minimum_trophy_config"] = new JObject { ["guild_level"] = g.level, ["min_trophy"] = 0, ["days_per_check"] = 7, ["request_timeout"] = RequestTimeout },
            };
        }

        private static Dictionary<int, int> Damage(GuildRecord g, int dungeon)
        {
            if (!g.BossDamage.TryGetValue(dungeon, out var d)) g.BossDamage[dungeon] = d = new Dictionary<int, int>();
            return d;
        }

        private static GameSession OpenGame(ServerState s, Player p, int id, string kind)
        {
            if (!s.Games.TryGetValue(id, out var game) || game.user_id != p.id || game.kind != kind) throw ApiError.NotFound("Game not found");
            if (game.ended) throw ApiError.Bad("This game has already ended");
            return game;
        }

        private static JObject ActivityRow(ServerState s, int rank, int trophy, GuildRecord g, Player p) => new JObject
        {
            ["id"] = p?.id ?? 0, ["rank"] = rank, ["trophy"] = trophy, ["guild"] = new JObject { ["name"] = g.name, ["id"] = g.id },
            ["user"] = p == null ? null : new JObject { ["id"] = p.id, ["name"] = p.DisplayName, ["mirai_id"] = p.mirai_id, ["extra_data"] = JObject.FromObject(p.extra_data) },
        };

        private static (int id, string name, int hp, int order) WorldBoss(ServerState s, int id)
            => s.WorldBosses.FirstOrDefault(b => b.id == id) is var b && b.id != 0 ? b : throw ApiError.NotFound("Boss not found");

        private static Dictionary<int, (int damage, int hero)> WbDamage(ServerState s, int boss)
        {
            if (!s.WorldBossDamage.TryGetValue(boss, out var d)) s.WorldBossDamage[boss] = d = new Dictionary<int, (int, int)>();
            return d;
        }

        private static JObject WbGameJson(GameSession g) => new JObject
        {
            ["id"] = g.id, ["damage"] = g.damage, ["ended"] = g.ended, ["extra_data"] = null, ["world_boss_id"] = g.boss_id, ["user_id"] = g.user_id,
        };

        // Rank 1 earns 300 gems and 30 trophies, the others 100 gems and 10 trophies.
        private static JObject WbReward(int boss, int rank) => new JObject
        {
            ["id"] = rank == 1 ? 1 : 2, ["rank"] = rank == 1 ? "1" : "2+", ["item_ids"] = Items.Gem.ToString(), ["item_values"] = rank == 1 ? "300" : "100", ["item_rarities"] = "1",
            ["equipment_ids"] = "", ["equipment_values"] = "", ["equiment_rarities"] = "", ["trophies"] = rank == 1 ? 30 : 10, ["boss_order"] = boss,
        };

        private static List<JObject> WbPersonal(ServerState s, int boss)
            => WbDamage(s, boss).Where(kv => s.Players.ContainsKey(kv.Key)).OrderByDescending(kv => kv.Value.damage).ThenBy(kv => kv.Key).Select((kv, i) =>
            {
                var guild = s.RankGuild(kv.Key);
                return new JObject
                {
                    ["id"] = kv.Key, ["guild_id"] = s.Players[kv.Key].GuildId, ["user_id"] = kv.Key, ["extra_data"] = null, ["total_damage"] = kv.Value.damage, ["world_boss_id"] = boss,
                    ["claimed"] = s.Players[kv.Key].Claimed.Contains("wb-personal:" + boss), ["hero_id"] = kv.Value.hero, ["user"] = s.RankUser(kv.Key), ["guild"] = guild,
                    ["rank"] = i + 1, ["reward"] = WbReward(boss, i + 1),
                };
            }).ToList();

        private static List<JObject> WbGuilds(ServerState s, int boss)
            => WbDamage(s, boss).Where(kv => s.Players.TryGetValue(kv.Key, out var p) && p.GuildId != null).GroupBy(kv => s.Players[kv.Key].GuildId)
                .Select(g => (id: g.Key, damage: g.Sum(kv => kv.Value.damage))).OrderByDescending(g => g.damage).ThenBy(g => g.id, StringComparer.Ordinal).Select((g, i) =>
                {
                    var guild = s.Guilds[g.id];
                    var owner = s.Players.TryGetValue(guild.owner_id, out var o) ? o : null;
                    return new JObject
                    {
                        ["guild_id"] = g.id, ["max_total_damage"] = g.damage, ["rank"] = i + 1,
                        ["guild"] = new JObject
                        {
                            ["id"] = guild.id, ["name"] = guild.name, ["level"] = guild.level, ["rank"] = i + 1, ["extra_data"] = new JObject { ["description"] = guild.description, ["guild_symbol"] = guild.symbol },
                            ["owner"] = owner == null ? null : new JObject { ["id"] = owner.id, ["name"] = owner.DisplayName },
                        },
                        ["reward"] = new JObject { ["id"] = i == 0 ? 1 : 2, ["rank"] = i == 0 ? "1" : "2+", ["trophies"] = i == 0 ? 30 : 10, ["boss_order"] = boss },
                    };
                }).ToList();
    }
}
