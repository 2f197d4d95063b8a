// Stand-in for the game server's play side: campaign games, events and their leaderboards, daily rewards and quests.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class ServerState
    {
        // When the race, survival and monster-defeat events and the world boss season end (they show a day longer); a test may end them sooner.
        public long EventsEnd = TodayStart + 6 * 86400;
    }

    // Rules: a campaign or event game costs 5 energy; ending it pays 10 gold per floor reached and keeps the best floor;
    // an event allows 5 games a day and ranks players by floor (then time); monster-defeat events count the kills sent
    // with adventure results of registered players; event and quest rewards are claimed once; the daily reward once a day.
    public static class PlayRoutes
    {
        public const int GameEnergy = 5, GoldPerFloor = 10;
        public const string RaceEventId = "race-1", SurvivalEventId = "survival-1", MonsterEventId = "monster-1", LunarEventId = "lunar-1", MysticalEventId = "mystical-1";

        // Dungeon 999 is the first run's tutorial battle: played once, never listed. Dungeons 3 and 4 are played from the
        // adventure window only: the tower floor by floor, the trial ground by the adventure v2 challenges. The boss dungeons
        // (one floor, the boss alone) are played from the guild boss and world boss windows.
        private static readonly (int id, string name, int floors, bool listed)[] Dungeons =
            { (1, "Green Forest", 10, true), (2, "Ice Cave", 15, true), (999, "Tutorial", 3, false), (TowerDungeon, "Forest Tower", 3, false), (TrialDungeon, "Trial Ground", 1, false),
              (GuildRoutes.GuildBossDungeon, "Guild Boss", 1, false), (GuildRoutes.WorldBossDungeon + 1, "Jack", 1, false), (GuildRoutes.WorldBossDungeon + 2, "Ly", 1, false) };

        // Adventures: replaying a cleared tower floor (or sweeping it) takes one of RetryCount + FreeRetryCount daily turns;
        // each tower floor pays its first-clear reward once; its buffs are the starter picks (no power-up from floors). A trial challenge must be cleared within its time limit.
        public const int TowerDungeon = 3, TrialDungeon = 4, TowerRetries = 1, TowerFreeRetries = 2, TrialTimeLimit = 60;
        public const string TrialId = "trial-1";
        private static readonly (int id, int dungeon, string name, int firstBuffs, string layout, string scene)[] Adventures =
            { (1, TowerDungeon, "Forest Tower", 1, "AdventureDetailLayout1", "GamePlay_Adventure"), (2, TrialDungeon, "Forest Trials", 0, "AdventureDetailLayout2", "Gameplay_Adventure_Mode2") };
        private static int TowerGems(int floor) => 20 * floor;

        public static void Map(Routes r)
        {
            var s = r.State;

            // ---- campaign ----
            r.Get("/v1/dungeon", q => new JObject
            {
                ["dungeon_data"] = new JArray(Dungeons.Select(d => new JObject
                {
                    ["id"] = d.id, ["dungeonID"] = d.id, ["name"] = d.name, ["description"] = d.name, ["iconPath"] = $"Icons/Dungeons/{d.id}", ["isListingOnUI"] = d.listed,
                    ["unlockConditionID"] = !d.listed ? null : (JToken)(d.id - 1), ["playCostItem"] = Items.Energy.ToString(), ["playCostItemAmount"] = GameEnergy,
                    ["floorNum"] = d.floors, ["buffIds"] = new JArray(1, 2, 3), ["buffIDsPlus"] = new JArray(),
                    ["powerUp"] = 5, ["powerUpMaxFloor"] = d.id == TowerDungeon ? 0 : d.floors, ["experiencePerPower"] = 100, ["experiencePerGain"] = 20,
                    ["experiencePerGainType"] = "Percent", ["dungeonReviveConfigID"] = 1,
                })),
                ["dungeon_reward_data"] = new JArray(Dungeons.Where(d => d.id != TowerDungeon).Select(d => (d.id, d.floors, 50, 100))
                    .Concat(Enumerable.Range(1, Dungeon(TowerDungeon).floors).Select(f => (TowerDungeon, f, TowerGems(f), GoldPerFloor * f))).Select(x => new JObject
                {
                    ["dungeonID"] = x.Item1, ["modeLevel"] = x.Item2, ["firstRewards"] = new JArray(Items.Gem.ToString()), ["firstRewardValues"] = new JArray(x.Item3), ["firstRewardsRarity"] = new JArray(0),
                    ["firstRewardEquipments"] = new JArray(), ["firstRewardEquipmentValues"] = new JArray(), ["firstRewardEquipmentRarity"] = new JArray(),
                    ["retryRewards"] = new JArray(Items.Gold.ToString()), ["retryRewardValues"] = new JArray(x.Item4), ["retryRewardEquipments"] = new JArray(),
                    ["retryRewardEquipmentValues"] = new JArray(), ["retryRewardEquipmentRarity"] = new JArray(),
                })),
                ["dungeon_unlock_conditions"] = new JArray(new JObject { ["ID"] = 1, ["previous_dungeon_id"] = 1, ["unlocked_level"] = 10, ["lock_format"] = "Clear 10 floors of Green Forest" }),
                ["adventure_dungeon_data"] = new JArray(Adventures.Select(a => new JObject
                {
                    ["id"] = a.id, ["dungeon_id"] = a.dungeon, ["name"] = a.name, ["description"] = a.name, ["banner_image_path"] = "", ["first_buffs"] = a.firstBuffs,
                    ["reset_type"] = "RetryCount, DateTimeReset", ["active"] = true, ["retry_count"] = TowerRetries, ["free_retry_count"] = TowerFreeRetries, ["detail_layout_type"] = a.layout,
                    ["game_play_scene"] = a.scene, ["feature_lock_id"] = 0, ["next_reset"] = ServerState.TodayStart + 86400 - ServerState.Now, ["next_reset_type"] = ServerState.TodayStart + 86400 - ServerState.Now,
                    ["reroll_payment_config_id"] = 0,
                })),
            });
            r.Get("/v1/dungeon/user-data", q => new JObject
            {
                ["user_game_data"] = new JArray(s.DungeonProgress.Where(kv => kv.Key.user == q.Player.id).Select(kv => new JObject
                {
                    ["dungeon_id"] = kv.Key.dungeon, ["max_level"] = kv.Value.maxLevel, ["max_level_reward_claimed"] = kv.Value.rewardClaimed,
                    ["retry_count"] = q.Player.Count(RetryKey(kv.Key.dungeon)),
                })),
                // Condition 0 (the first chapter's: none) every player meets; 1 once Green Forest's 10 floors are cleared.
                ["dungeon_condition_unlocked"] = new JArray(s.DungeonProgress.Where(kv => kv.Key.user == q.Player.id && kv.Key.dungeon == 1 && kv.Value.maxLevel >= 10).Select(kv => 1).Prepend(0)),
            });
            r.Post("/v1/game/start", q =>
            {
                var d = Dungeon(q.Int("dungeon_id"));
                if (d.id == TowerDungeon && s.DungeonProgress.TryGetValue((q.Player.id, d.id), out var p) && q.Int("floor") <= p.maxLevel) UseTowerTurns(q.Player, 1);
                s.Spend(q.Player, Items.Energy, GameEnergy);
                return GameJson(s, NewGame(s, q.Player, "campaign", d.id, d.floors));
            });
            r.Post("/v1/game/end", q =>
            {
                var game = OpenGame(s, q.Player, q.Int("game_id"), "campaign");
                int floor = Math.Clamp(q.Int("highest_floor"), 0, game.floor_count);
                EndGame(s, q.Player, game, floor);
                var key = (q.Player.id, game.dungeon_id);
                var progress = s.DungeonProgress.TryGetValue(key, out var p) ? p : (0, 0);
                s.DungeonProgress[key] = (Math.Max(progress.Item1, floor), progress.Item2);
                CountKills(s, q);
                return GameJson(s, game, floor);
            });
            r.Post("/v1/game/revive", q => { s.Spend(q.Player, Items.Gem, 10); return true; });
            // A sweep replays a cleared floor: 5 energy and 10 gold per floor for each run.
            r.Post("/v1/dungeon/sweep", q =>
            {
                var d = Dungeon(q.Int("dungeon_id"));
                int level = q.Int("level"), count = q.Int("count");
                if (count <= 0) throw ApiError.Bad("Invalid sweep count");
                if (!s.DungeonProgress.TryGetValue((q.Player.id, d.id), out var p) || p.maxLevel < level) throw ApiError.Bad("Clear this floor before sweeping it");
                if (d.id == TowerDungeon) UseTowerTurns(q.Player, count);
                s.Spend(q.Player, Items.Energy, GameEnergy * count);
                s.Give(q.Player, Items.Gold, GoldPerFloor * level * count);
                return true;
            });
            r.Post("/v1/dungeon/claim-first-reward", q =>
            {
                var d = Dungeon(q.Int("dungeon_id"));
                if (d.id == TowerDungeon)
                {
                    var tower = s.DungeonProgress.TryGetValue((q.Player.id, d.id), out var t) ? t : (0, 0);
                    s.Give(q.Player, Items.Gem, Enumerable.Range(tower.Item2 + 1, Math.Max(0, tower.Item1 - tower.Item2)).Sum(TowerGems));
                    s.DungeonProgress[(q.Player.id, d.id)] = (tower.Item1, Math.Max(tower.Item1, tower.Item2));
                    return true;
                }
                if (!s.DungeonProgress.TryGetValue((q.Player.id, d.id), out var p) || p.maxLevel < d.floors) throw ApiError.Bad("Clear every floor first");
                if (p.rewardClaimed >= d.floors) throw ApiError.Bad("The first clear reward is already claimed");
                s.DungeonProgress[(q.Player.id, d.id)] = (p.maxLevel, d.floors);
                s.Give(q.Player, Items.Gem, 50);
                return true;
            });

            // ---- adventure v2: challenges ranked by clear time ----
            r.Get("/v1/adventure-v2/challenges", q => new JObject { ["challenges"] = new JArray(new JObject
            {
                ["challenge_id"] = TrialId, ["adventure_id"] = 2, ["name"] = "Trial 1", ["description"] = "Clear the trial ground without skills", ["dungeon_id"] = TrialDungeon, ["floor"] = 1,
                ["challenge_win_condition_ids"] = new JArray("win-time"), ["challenge_condition_ids"] = new JArray(), ["challenge_debuff_ids"] = new JArray("no-skills"),
                ["challenge_reward_id"] = "trial-reward", ["challenge_reward_ranking_id"] = "", ["lock"] = 0, ["challenge_join_conditions"] = new JArray(),
                ["challenge_win_conditions"] = new JArray(new JObject { ["challenge_win_condition_id"] = "win-time", ["challenge"] = $"Clear within {TrialTimeLimit} seconds", ["amount"] = TrialTimeLimit, ["type"] = "Time" }),
                ["challenge_debuff"] = new JArray(new JObject { ["challenge_debuff_id"] = "no-skills", ["hero_skill"] = "All", ["debuff_hero"] = "", ["buff_monster"] = "", ["description"] = "Skills are locked" }),
                ["challenge_reward_ranking"] = new JArray(),
                ["challenge_reward"] = new JObject { ["id"] = 1, ["challenge_reward_id"] = "trial-reward", ["item_ids"] = new JArray(Items.Gold), ["item_values"] = new JArray(100), ["item_rarities"] = new JArray(0) },
            }) });
            r.Get("/v1/adventure-v2/user-data", q => new JObject
            {
                ["user_data"] = new JObject { ["max_floor"] = q.Player.Count("adventure:max_floor"), ["session_loop"] = 0, ["session_count"] = q.Player.Count("adventure:games"), ["session_reset"] = 0 },
            });
            r.Post("/v1/adventure-v2/start", q =>
            {
                s.OwnHero(q.Player, q.Int("hero_id"));
                s.Spend(q.Player, Items.Energy, GameEnergy);
                if (q.Need("challenge_id") != TrialId) throw ApiError.NotFound("Challenge not found");
                var game = NewGame(s, q.Player, "adventure", TrialDungeon, Dungeon(TrialDungeon).floors);
                game.challenge_id = TrialId;
                return GameJson(s, game);
            });
            r.Post("/v1/adventure-v2/end", q =>
            {
                var game = OpenGame(s, q.Player, q.Int("game_id"), "adventure");
                int time = q.Int("time");
                if (time > TrialTimeLimit) throw ApiError.Bad("The challenge's time limit has passed");
                game.ended = true;
                CountKills(s, q);
                q.Player.AddCount("adventure:games");
                if (!s.AdventureRanks.TryGetValue(game.challenge_id, out var ranks)) s.AdventureRanks[game.challenge_id] = ranks = new Dictionary<int, (long, int)>();
                if (!ranks.TryGetValue(q.Player.id, out var best) || time < best.time) ranks[q.Player.id] = (time, q.Int("hero_id"));
                s.Give(q.Player, Items.Gold, 100);
                return new JObject { ["reward_claimed"] = true, ["reward_drop"] = new JObject { ["item_drop"] = new JArray(new JObject { ["amount"] = 100, ["item_id"] = Items.Gold, ["item_rarity"] = 0 }), ["equipment_drop"] = new JArray() } };
            });
            r.Get("/v1/adventure-v2/ranks/{challengeId}", q =>
            {
                var list = AdventureRanks(s, q.Route("challengeId"));
                return new JObject { ["user_rank"] = list.FirstOrDefault(x => (int)x["user"]["id"] == q.Player.id), ["list_ranks"] = new JArray(list) };
            });
            r.Get("/v1/adventure-v2/ranks/{challengeId}/me", q => AdventureRanks(s, q.Route("challengeId")).FirstOrDefault(x => (int)x["user"]["id"] == q.Player.id));
            r.Post("/v1/adventure-v2/claim-reward", q =>
            {
                // Nothing to claim before a challenge is played, nor twice a day: the window shows no reward then.
                if (q.Player.Count("adventure:games") == 0 || !q.Player.Claimed.Add("adventure-reward:" + ServerState.Today))
                    return new JObject { ["item_drop"] = new JArray(), ["equipment_drop"] = new JArray() };
                s.Give(q.Player, Items.Gem, 20);
                return new JObject { ["item_drop"] = new JArray(new JObject { ["amount"] = 20, ["item_id"] = Items.Gem, ["item_rarity"] = 0 }), ["equipment_drop"] = new JArray() };
            });

            // ---- race and survival events ----
            r.Get("/v1/event", q => new JArray(new[] { (RaceEventId, "RaceEvent"), (SurvivalEventId, "SurvivalEvent") }.Select(e => EventJson(s, q.Player, e.Item1, e.Item2))));
            r.Get("/v1/event/{eventId}/leaderboard", q => new JObject { ["leaderboard"] = EventRanks(s, Event(q.Route("eventId"))), ["rewards"] = EventRewards(q.Route("eventId")) });
            r.Post("/v1/event/start", q =>
            {
                string id = Event(q.Str("event_id"));
                string key = $"event:{id}:{ServerState.Today}";
                if (q.Player.Count(key) >= 5) throw ApiError.Bad("No play left today for this event");
                s.Spend(q.Player, Items.Energy, GameEnergy);
                q.Player.AddCount(key);
                var game = NewGame(s, q.Player, "event", q.Int("dungeon_id"), 20);
                game.event_id = id;
                return GameJson(s, game);
            });
            r.Post("/v1/event/end", q =>
            {
                var game = OpenGame(s, q.Player, q.Int("game_id"), "event");
                var data = q.Token("data") as JObject ?? new JObject();
                int floor = Math.Clamp(data["floor"]?.Type == JTokenType.Integer && (int)data["floor"] > 0 ? (int)data["floor"] : q.Int("highest_floor"), 0, game.floor_count);
                int time = data["time"]?.Type == JTokenType.Integer ? (int)data["time"] : 0;
                EndGame(s, q.Player, game, floor);
                if (!s.EventScores.TryGetValue(game.event_id, out var scores)) s.EventScores[game.event_id] = scores = new Dictionary<int, (int, int, string)>();
                if (!scores.TryGetValue(q.Player.id, out var best) || floor > best.floor || floor == best.floor && time < best.time)
                    scores[q.Player.id] = (floor, time, (string)data["hero_id"]);
                return GameJson(s, game, floor);
            });
            r.Post("/v1/event/claim-reward", q =>
            {
                string id = Event(q.Str("event_id"));
                var rank = EventRanks(s, id).FirstOrDefault(x => (int)x["user_id"] == q.Player.id) ?? throw ApiError.Bad("You have no result in this event");
                if (!q.Player.Claimed.Add("event:" + id)) throw ApiError.Bad("This event reward is already claimed");
                s.Give(q.Player, Items.Gem, (int)rank["rank"] == 1 ? 300 : 100);
                return true;
            });

            // ---- monster-defeat event ----
            r.Get("/v1/monster-defeat", q =>
            {
                bool registered = s.MonsterKills.TryGetValue(MonsterEventId, out var kills) && kills.ContainsKey(q.Player.id);
                return new JArray(new JObject
                {
                    ["EventID"] = MonsterEventId, ["EventName"] = "Jungle Defeat", ["MonsterID"] = MonsterId, ["BannerID"] = "banner_monster", ["GuildLvRequired"] = 0, ["RewardID"] = "md-reward",
                    ["ShortDescription"] = "Defeat jungle monsters in adventure runs", ["LongDescription"] = "Defeat as many jungle monsters as you can in adventure runs.",
                    ["DateTimeStart"] = EventStart, ["DateTimeEnd"] = s.EventsEnd, ["ShowTimeStart"] = EventStart, ["ShowTimeEnd"] = EventEnd + 86400,
                    ["PlayCostItem"] = Items.Energy.ToString(), ["PlayCostItemAmount"] = 0, ["ModeContain"] = new JArray("Adventure"),
                    ["rewards"] = new JArray(MonsterRewards.Select((x, i) => new JObject
                    {
                        ["EventID"] = MonsterEventId, ["RewardID"] = "md-reward", ["SlotRewardID"] = (i + 1).ToString(), ["Rank"] = i + 1, ["GuildTrophies"] = x.trophies,
                        ["ItemRewards"] = new JArray(new JObject { ["ItemID"] = Items.Gem, ["ItemValue"] = x.gems, ["ItemRarity"] = 1 }), ["EquipmentRewards"] = new JArray(),
                    })),
                    ["play_count"] = 0, ["claimed"] = q.Player.Claimed.Contains("event:" + MonsterEventId), ["is_end"] = s.EventsEnd <= ServerState.Now,
                    ["extra_data"] = registered ? new JObject { ["monster_id"] = MonsterId, ["killed"] = kills[q.Player.id] } : null,
                });
            });
            r.Get("/v1/monster-defeat/{eventId}/leaderboard", q => new JObject { ["leaderboard"] = MonsterRanks(s, q.Route("eventId")), ["rewards"] = new JArray() });
            r.Post("/v1/monster-defeat/register", q =>
            {
                if (q.Str("event_id") != MonsterEventId) throw ApiError.NotFound("Event not found");
                if (!s.MonsterKills.TryGetValue(MonsterEventId, out var kills)) s.MonsterKills[MonsterEventId] = kills = new Dictionary<int, int>();
                if (kills.ContainsKey(q.Player.id)) throw ApiError.Bad("You have already accepted this mission");
                kills[q.Player.id] = 0;
                return true;
            });
            r.Post("/v1/monster-defeat/claim-reward", q =>
            {
                var rank = MonsterRanks(s, q.Str("event_id")).FirstOrDefault(x => (int)x["user_id"] == q.Player.id) ?? throw ApiError.Bad("You have not joined this event");
                if ((int)rank["extra_data"]["monster_defeated"]["killed"] == 0) throw ApiError.Bad("Defeat a monster first");
                if (!q.Player.Claimed.Add("event:" + MonsterEventId)) throw ApiError.Bad("This event reward is already claimed");
                var reward = MonsterRewards[Math.Min((int)rank["rank"], MonsterRewards.Length) - 1];
                s.Give(q.Player, Items.Gem, reward.gems);
                s.Give(q.Player, Items.GuildTrophy, reward.trophies);
                rank["claimed"] = true;
                return rank;
            });

            // ---- lunar event (check-in and shop) and mystical shop: items bought with gems (the lunar shop's with envelopes), up to a limit each ----
            r.Get("/v1/lunar-event", q => new JArray(SpecialShop(s, q.Player, LunarEventId, "ValentineLunarItemId")));
            r.Post("/v1/lunar-event/buy", q => BuySpecial(s, q, LunarEventId));
            r.Get("/v1/mystical-shop", q => new JArray(SpecialShop(s, q.Player, MysticalEventId, "MysticalItemID")));
            r.Post("/v1/mystical-shop/buy", q => BuySpecial(s, q, MysticalEventId));
            r.Get("/v1/lunar-event/check-in", q => new JArray(CheckIn(q.Player)));
            r.Post("/v1/lunar-event/check-in", q =>
            {
                if (q.Str("event_id") != LunarEventId) throw ApiError.NotFound("Event not found");
                int day = q.Int("day"), next = q.Player.Count("lunar:days") + 1;
                if (day != next) throw ApiError.Bad(day < next ? "This day is already checked in" : "Check in the days in order");
                if (q.Player.Claimed.Contains("lunar:" + ServerState.Today)) throw ApiError.Bad("You have already checked in today");
                if (day > 7) throw ApiError.Bad("The check-in is complete");
                q.Player.Claimed.Add("lunar:" + ServerState.Today);
                q.Player.AddCount("lunar:days");
                s.Give(q.Player, Items.Gold, 200 * day);
                if (day == 7) s.Give(q.Player, LunarHero, 1);
                return true;
            });

            // ---- online gift wheel: a roll every 10 minutes (an ad lets the next roll come at once), 5 a day ----
            r.Get("/v1/online-gift", q => OnlineGift(q.Player));
            r.Post("/v1/online-gift/roll", q =>
            {
                string key = "roll:" + ServerState.Today;
                if (q.Player.Count(key) >= 5) throw ApiError.Bad("No roll left today");
                if (ServerState.Now < q.Player.NextRollAt) throw ApiError.Bad("The next roll is not ready yet");
                int index = q.Player.Count(key) % Wheel.Length;
                var (item, amount) = Wheel[index];
                s.Give(q.Player, item, amount);
                q.Player.AddCount(key);
                q.Player.NextRollAt = ServerState.Now + 600;
                return new JObject { ["reward_id"] = index + 1, ["rewards"] = new JArray(new JObject { ["id"] = item.ToString(), ["amount"] = amount, ["rarity"] = null, ["level"] = null }) };
            });
            r.Post("/v1/online-gift/enable-roll", q => { q.Player.NextRollAt = 0; return true; });

            // ---- daily login reward: 7 days in turn, one a day; a new player's first seven days are its beginner rewards ----
            r.Get("/v1/daily-reward", q =>
            {
                var p = q.Player;
                bool claimedToday = p.DailyLastClaim == ServerState.Today;
                int next = p.DailyDaysClaimed % 7 + 1, inCycle = claimedToday ? (p.DailyDaysClaimed - 1) % 7 + 1 : next - 1;
                bool beginner = p.DailyDaysClaimed < 7 || p.DailyDaysClaimed == 7 && claimedToday;
                return new JObject
                {
                    ["today"] = claimedToday ? inCycle : next, ["now"] = ServerState.Now,
                    [beginner ? "beginner_rewards" : "daily_rewards"] = new JArray(Enumerable.Range(1, 7).Select(day => new JObject
                    {
                        ["day"] = day, ["item_ids"] = new JArray(DailyItem(day).ToString()), ["item_values"] = new JArray(DailyAmount(day)), ["item_rarities"] = new JArray(0),
                        ["equipment_ids"] = new JArray(), ["equipment_values"] = new JArray(), ["equipment_rarities"] = new JArray(), ["hero_id"] = null,
                        ["claimed"] = day <= inCycle, ["can_claim"] = !claimedToday && day == next,
                    })),
                    [beginner ? "daily_rewards" : "beginner_rewards"] = new JArray(),
                };
            });
            r.Post("/v1/daily-reward/claim", q =>
            {
                var p = q.Player;
                int day = q.Int("day");
                if (p.DailyLastClaim == ServerState.Today) throw ApiError.Bad("Today's reward is already claimed");
                if (day != p.DailyDaysClaimed % 7 + 1) throw ApiError.Bad("This day's reward cannot be claimed now");
                p.DailyDaysClaimed++;
                p.DailyLastClaim = ServerState.Today;
                s.Give(p, DailyItem(day), DailyAmount(day));
                return new JObject
                {
                    ["id"] = s.NewId(), ["user_id"] = p.id, ["days"] = p.DailyDaysClaimed, ["day"] = day,
                    ["data"] = new JObject { ["rewards"] = new JArray(new JObject { ["id"] = DailyItem(day).ToString(), ["amount"] = DailyAmount(day), ["rarity"] = null, ["level"] = null }) },
                };
            });

            // ---- daily quests and achievements (APIQuest) ----
            r.Get("/v1/quest/daily", q => new JArray(DailyQuests.Select(x => new JObject
            {
                ["id"] = x.id, ["quest_id"] = x.questId, ["type"] = x.type, ["description_eng"] = x.text, ["item_id"] = new JArray(Items.Gem), ["item_value"] = new JArray(x.gems),
                ["item_rarity"] = new JArray(0), ["equipment_id"] = new JArray(), ["equipment_value"] = new JArray(), ["equipment_rarity"] = new JArray(), ["quantity"] = x.quantity, ["Status"] = "Active",
            })));
            r.Get("/v1/quest/daily/user-data", q => new JArray(DailyQuests.Select(x => new JObject
            {
                ["id"] = x.questId, ["claimed"] = q.Player.Claimed.Contains($"daily:{x.questId}:{ServerState.Today}"), ["processed"] = Math.Min(x.quantity, DailyProgress(q.Player, x.questId)),
            })));
            r.Get("/v1/quest/daily/time-left", q => ServerState.TodayStart + 86400 - ServerState.Now);
            r.Post("/v1/quest/daily/claim", q =>
            {
                var x = DailyQuests.FirstOrDefault(d => d.questId == q.Str("quest_id"));
                if (x.questId == null) throw ApiError.NotFound("Quest not found");
                if (DailyProgress(q.Player, x.questId) < x.quantity) throw ApiError.Bad("This quest is not finished yet");
                if (!q.Player.Claimed.Add($"daily:{x.questId}:{ServerState.Today}")) throw ApiError.Bad("This quest is already claimed");
                s.Give(q.Player, Items.Gem, x.gems);
                return true;
            });
            r.Get("/v1/quest/achievement", q => new JArray(new JObject
            {
                ["ID"] = "1", ["QuestID"] = "ach-first-win", ["Process"] = 1, ["processed"] = Math.Min(1, q.Player.Count("games")),
                ["can_claim"] = q.Player.Count("games") >= 1 && !q.Player.Claimed.Contains("ach-first-win"), ["claimed"] = q.Player.Claimed.Contains("ach-first-win"),
            }));
            r.Post("/v1/quest/achievement/claim", q =>
            {
                if (q.Str("quest_id") != "ach-first-win") throw ApiError.NotFound("Achievement not found");
                if (q.Player.Count("games") < 1) throw ApiError.Bad("This achievement is not reached yet");
                if (!q.Player.Claimed.Add("ach-first-win")) throw ApiError.Bad("This achievement is already claimed");
                s.Give(q.Player, Items.Gem, 50);
                return true;
            });

            // ---- personal leaderboards ----
            r.Get("/v1/leaderboard/campaign", q =>
            {
                var rows = s.DungeonProgress.GroupBy(kv => kv.Key.user).Where(g => s.Players.ContainsKey(g.Key))
                    .Select(g => g.OrderByDescending(kv => kv.Key.dungeon).ThenByDescending(kv => kv.Value.maxLevel).First())
                    .OrderByDescending(kv => kv.Key.dungeon).ThenByDescending(kv => kv.Value.maxLevel).ToList();
                var list = rows.Select((kv, i) => LeaderRow(s, kv.Key.user, i + 1, new JObject
                {
                    ["max_campaign_dungeon_id"] = kv.Key.dungeon, ["max_floor_highest"] = kv.Value.maxLevel, ["hero"] = LeaderHero(s, s.HeroesOf(s.Players[kv.Key.user]).FirstOrDefault(h => h.shown)),
                })).ToList();
                return new JObject { ["listRanks"] = new JArray(list), ["userRank"] = list.FirstOrDefault(x => (int)x["user_id"] == q.Player.id) };
            });
            r.Get("/v1/leaderboard/hero", q =>
            {
                var rows = s.Heroes.Values.Where(h => s.Players.ContainsKey(h.owner_id)).GroupBy(h => h.owner_id).Select(g => g.OrderByDescending(h => h.level).First())
                    .OrderByDescending(h => h.level).ThenBy(h => h.owner_id).ToList();
                var list = rows.Select((h, i) => LeaderRow(s, h.owner_id, i + 1, new JObject
                {
                    ["owner_id"] = h.owner_id, ["level"] = h.level, ["hero_id"] = h.id,
                    ["hero"] = LeaderHero(s, h),
                })).ToList();
                return new JObject { ["listRanks"] = new JArray(list), ["userRank"] = list.FirstOrDefault(x => (int)x["user_id"] == q.Player.id) };
            });
        }

        // The monster-defeat event counts Green Slimes; its rewards by rank (the last one for every rank below).
        public const int MonsterId = 501001;
        private static readonly (int gems, int trophies)[] MonsterRewards = { (100, 10), (50, 5), (20, 2) };
        // The lunar check-in's seventh day also gives a hero.
        private const int LunarHero = 101002;
        private static long EventStart => ServerState.TodayStart - 86400;
        private static long EventEnd => ServerState.TodayStart + 6 * 86400;
        private static readonly (int item, int amount)[] Wheel = { (Items.Gold, 300), (Items.Gem, 10), (Items.Energy, 10), (Items.Gold, 500), (Items.Gem, 30) };
        private static int DailyItem(int day) => day % 2 == 1 ? Items.Gold : Items.Gem;
        private static int DailyAmount(int day) => day % 2 == 1 ? 500 * day : 20 * day;
        // A quest's type (the game's DailyQuestType) names the window its "Go to" opens; the server learns of no ad watched.
        private static readonly (int id, string questId, string type, string text, int quantity, int gems)[] DailyQuests =
        {
            (1, "daily-login", "Login", "Log in today", 1, 20),
            (2, "daily-play", "Campaign", "Finish 3 campaign games", 3, 50),
            (3, "daily-ads", "WatchAds", "Watch an ad", 1, 10),
        };

        private static int DailyProgress(Player p, string questId) => questId == "daily-login" ? 1 : questId == "daily-play" ? p.Count("games:" + ServerState.Today) : 0;

        private static (int id, string name, int floors, bool listed) Dungeon(int id)
            => Dungeons.FirstOrDefault(d => d.id == id) is var d && d.id != 0 ? d : throw ApiError.NotFound("Dungeon not found");

        private static string RetryKey(int dungeon) => $"retry:{dungeon}:{ServerState.Today}";

        private static void UseTowerTurns(Player p, int count)
        {
            if (p.Count(RetryKey(TowerDungeon)) + count > TowerRetries + TowerFreeRetries) throw ApiError.Bad("No play turns left today");
            p.AddCount(RetryKey(TowerDungeon), count);
        }

        private static string Event(string id) => id == RaceEventId || id == SurvivalEventId ? id : throw ApiError.NotFound("Event not found");

        private static GameSession NewGame(ServerState s, Player p, string kind, int dungeon, int floors)
        {
            var game = new GameSession { id = s.NewId(), user_id = p.id, kind = kind, dungeon_id = dungeon, floor_count = floors };
            s.Games[game.id] = game;
            return game;
        }

        private static GameSession OpenGame(ServerState s, Player p, int id, string kind)
        {
            if (!s.Games.TryGetValue(id, out var game) || game.user_id != p.id || game.kind != kind) throw ApiError.NotFound("Game not found");
            if (game.ended) throw ApiError.Bad("This game has already ended");
            return game;
        }

        private static void EndGame(ServerState s, Player p, GameSession game, int floor)
        {
            game.ended = true;
            p.AddCount("games");
            p.AddCount("games:" + ServerState.Today);
            s.Give(p, Items.Gold, GoldPerFloor * floor);
        }

        // The drops a game holds: 10 gold per floor, paid for the floors reached when it ends.
        private static JObject GameJson(ServerState s, GameSession game, int reached = -1) => new JObject
        {
            ["id"] = game.id, ["user_id"] = game.user_id, ["reward_claimed"] = game.ended,
            ["data"] = new JObject
            {
                ["coin_drop"] = new JArray(Enumerable.Range(1, reached < 0 ? game.floor_count : reached).Select(f => new JObject { ["floor"] = f, ["amount"] = GoldPerFloor, ["item_id"] = Items.Gold.ToString(), ["drop_number"] = 1 })),
                ["item_drop"] = new JArray(), ["equipment_drop"] = new JArray(),
            },
        };

        private static JObject EventJson(ServerState s, Player p, string id, string type) => new JObject
        {
            ["EventType"] = type, ["EventID"] = id, ["Description"] = type == "RaceEvent" ? "Reach the highest floor fastest" : "Survive as many floors as you can",
            ["DateTimeStart"] = EventStart, ["DateTimeEnd"] = s.EventsEnd, ["ShowTimeStart"] = EventStart, ["ShowTimeEnd"] = EventEnd + 86400,
            ["PlayCostItem"] = Items.Energy, ["PlayCostItemAmount"] = GameEnergy, ["DungeonID"] = 1, ["Limit"] = 5, ["LimitPer"] = "day",
            ["PlayCostForFreePlay"] = "", ["PlayCostForFreePlayAmount"] = 0, ["rewards"] = EventRewards(id),
            ["play_count"] = p.Count($"event:{id}:{ServerState.Today}"), ["claimed"] = p.Claimed.Contains("event:" + id),
        };

        private static JArray EventRewards(string id) => new JArray(new[] { (1, 300), (2, 100) }.Select(x => new JObject
        {
            ["Rank"] = x.Item1, ["EventID"] = id, ["ItemIDs"] = new JArray(Items.Gem), ["ItemValues"] = new JArray(x.Item2), ["ItemRarities"] = new JArray(0),
            ["EquipmentIDs"] = "", ["EquipmentValues"] = 0, ["EquipmentRarities"] = 0, ["GuildTrophies"] = 0,
        }));

        private static JObject RankRow(ServerState s, string eventId, int userId, int rank, long time, JObject extra) => new JObject
        {
            ["id"] = userId, ["group"] = 1, ["event_id"] = eventId, ["user_id"] = userId, ["time"] = time, ["rank"] = rank,
            ["claimed"] = s.Players.TryGetValue(userId, out var p) && p.Claimed.Contains("event:" + eventId), ["extra_data"] = extra,
            ["user"] = s.RankUser(userId), ["guild"] = s.RankGuild(userId),
        };

        private static JArray EventRanks(ServerState s, string eventId)
        {
            var scores = s.EventScores.TryGetValue(eventId, out var found) ? found : new Dictionary<int, (int floor, int time, string hero)>();
            return new JArray(scores.Where(kv => s.Players.ContainsKey(kv.Key)).OrderByDescending(kv => kv.Value.floor).ThenBy(kv => kv.Value.time).ThenBy(kv => kv.Key)
                .Select((kv, i) => RankRow(s, eventId, kv.Key, i + 1, kv.Value.time, new JObject { ["hero_id"] = kv.Value.hero, ["finished"] = true, ["floor"] = kv.Value.floor })));
        }

        // The kills a run's end sends count for a player who has joined the monster-defeat event (the game tallies them in adventure runs).
        private static void CountKills(ServerState s, Req q)
        {
            foreach (var kill in q.Get<JArray>("monster_defeated") ?? new JArray())
                if (s.MonsterKills.TryGetValue(MonsterEventId, out var kills) && kills.ContainsKey(q.Player.id) && (int)kill["monster_id"] == MonsterId)
                    kills[q.Player.id] += (int)kill["killed"];
        }

        private static JArray MonsterRanks(ServerState s, string eventId)
        {
            if (eventId != MonsterEventId) throw ApiError.NotFound("Event not found");
            var kills = s.MonsterKills.TryGetValue(eventId, out var found) ? found : new Dictionary<int, int>();
            return new JArray(kills.Where(kv => s.Players.ContainsKey(kv.Key)).OrderByDescending(kv => kv.Value).ThenBy(kv => kv.Key).Select((kv, i) => RankRow(s, eventId, kv.Key, i + 1, 0,
                new JObject { ["finished"] = false, ["monster_defeated"] = new JObject { ["monster_id"] = MonsterId, ["killed"] = kv.Value } })));
        }

        private static List<JObject> AdventureRanks(ServerState s, string challengeId)
        {
            var ranks = s.AdventureRanks.TryGetValue(challengeId, out var found) ? found : new Dictionary<int, (long time, int hero)>();
            return ranks.Where(kv => s.Players.ContainsKey(kv.Key)).OrderBy(kv => kv.Value.time).ThenBy(kv => kv.Key).Select((kv, i) => new JObject
            {
                ["rank"] = i + 1, ["user"] = s.RankUser(kv.Key), ["guild"] = s.RankGuild(kv.Key), ["time"] = kv.Value.time, ["challenge_id"] = challengeId, ["hero_id"] = kv.Value.hero,
            }).ToList();
        }

        // A leaderboard row's hero: the hero and what he wears.
        private static JObject LeaderHero(ServerState s, Hero h) => h == null ? null : new JObject
        {
            ["id"] = h.id, ["ingame_id"] = h.ingame_id.ToString(),
            ["equipped"] = new JArray(h.Equipped.Where(s.Equips.ContainsKey).Select(id => s.Equips[id]).Select(e => new JObject
            {
                ["id"] = e.id, ["equipment_id"] = e.ingame_id, ["hero_id"] = h.id, ["equipment"] = new JObject { ["ingame_id"] = e.ingame_id.ToString(), ["rarity"] = e.rarity },
            })),
        };

        private static JObject LeaderRow(ServerState s, int userId, int rank, JObject extra)
        {
            var row = new JObject
            {
                ["id"] = userId, ["guild_id"] = s.Players[userId].GuildId, ["user_id"] = userId, ["rank"] = rank, ["extra_data"] = s.RankUser(userId)["extra_data"],
                ["user"] = s.RankUser(userId), ["guild"] = s.RankGuild(userId),
            };
            row.Merge(extra);
            return row;
        }

        private static readonly (string id, int price, int limit, int item, int amount)[] SpecialItems = { ("s1", 50, 3, Items.Gold, 1000), ("s2", 100, 1, Items.HeroMaterial, 10) };
        // The lunar shop pages its items by ten: twelve envelope-priced items.
        private static readonly (string id, int price, int limit, int item, int amount)[] LunarItems = Enumerable.Range(1, 12)
            .Select(i => ("l" + i, 5 * i, 1 + i % 3, new[] { Items.Gold, Items.Energy, Items.HeroMaterial, Items.WeaponMaterial }[i % 4], 100 * i)).ToArray();
        private static (string id, int price, int limit, int item, int amount)[] ShopItems(string eventId) => eventId == LunarEventId ? LunarItems : SpecialItems;

        private static JObject SpecialShop(ServerState s, Player p, string eventId, string itemKey) => new JObject
        {
            ["EventID"] = eventId, ["DateTimeStart"] = EventStart, ["DateTimeEnd"] = EventEnd, ["ShowTimeStart"] = EventStart, ["ShowTimeEnd"] = EventEnd + 86400,
            ["Data"] = new JArray(ShopItems(eventId).Select(x =>
            {
                int bought = s.EventShopBuys.TryGetValue((p.id, eventId + ":" + x.id), out var n) ? n : 0;
                return new JObject
                {
                    [itemKey] = x.id, ["UseAds"] = false, ["CanBuy"] = bought < x.limit, ["Sales"] = 0, ["Limit"] = x.limit, ["BuyCount"] = bought,
                    ["ItemPriceID"] = eventId == LunarEventId ? 0 : Items.Gem, ["ItemPriceValue"] = x.price,
                    ["ItemRewards"] = new JArray(new JObject { ["ItemID"] = x.item, ["ItemValue"] = x.amount, ["ItemRarity"] = 0 }), ["EquipmentRewards"] = new JArray(),
                };
            })),
        };

        private static object BuySpecial(ServerState s, Req q, string eventId)
        {
            if (q.Str("event_id") != eventId) throw ApiError.NotFound("Event not found");
            var x = ShopItems(eventId).FirstOrDefault(i => i.id == q.Str("item_id"));
            if (x.id == null) throw ApiError.NotFound("Item not found");
            var key = (q.Player.id, eventId + ":" + x.id);
            int bought = s.EventShopBuys.TryGetValue(key, out var n) ? n : 0;
            if (bought >= x.limit) throw ApiError.Bad("You have bought this item as many times as allowed");
            if (eventId != LunarEventId) s.Spend(q.Player, Items.Gem, x.price);
            else if (q.Player.extra_data.envelope < x.price) throw ApiError.Bad("Not enough Envelope");
            else q.Player.extra_data.envelope -= x.price;
            s.EventShopBuys[key] = bought + 1;
            s.Give(q.Player, x.item, x.amount);
            return true;
        }

        private static JObject CheckIn(Player p)
        {
            int done = p.Count("lunar:days");
            bool today = p.Claimed.Contains("lunar:" + ServerState.Today);
            return new JObject
            {
                ["ID"] = 1, ["EventType"] = "LunarCheckIn", ["EventId"] = LunarEventId, ["DateTimeStart"] = EventStart, ["DateTimeEnd"] = EventEnd,
                ["ShowTimeStart"] = EventStart, ["ShowTimeEnd"] = EventEnd + 86400, ["IconEvent"] = "icon_lunar", ["ThemeEvent"] = "lunar", ["NameEvent"] = "Lunar Check-in",
                ["CurrentDay"] = today ? done : done + 1,
                ["Rewards"] = new JArray(Enumerable.Range(1, 7).Select(day => new JObject
                {
                    ["ID"] = day, ["heroId"] = day == 7 ? LunarHero.ToString() : null, ["Day"] = day, ["SpecialDay"] = day == 7,
                    ["ItemRewards"] = new JArray(new JObject { ["ItemID"] = Items.Gold, ["ItemValue"] = 200 * day, ["ItemRarity"] = 0 }), ["EquipmentRewards"] = new JArray(),
                    ["IsClaimed"] = day <= done, ["CanClaim"] = day == done + 1, ["CanClaimAt"] = today && day == done + 1 ? ServerState.TodayStart + 86400 : 0,
                })),
            };
        }

        private static JObject OnlineGift(Player p)
        {
            int used = p.Count("roll:" + ServerState.Today);
            return new JObject
            {
                ["data"] = new JArray(Wheel.Select((w, i) => new JObject
                {
                    ["id"] = (i + 1).ToString(), ["item_ids"] = new JArray(w.item.ToString()), ["item_values"] = new JArray(w.amount), ["item_rarities"] = new JArray(0),
                    ["equipment_ids"] = new JArray(), ["equipment_values"] = new JArray(), ["equipment_rarities"] = new JArray(), ["hero_id"] = null,
                })),
                ["claimed_count"] = used, ["day"] = (int)(ServerState.TodayStart / 86400), ["last_claimed"] = (int)Math.Max(0, p.NextRollAt - 600),
                ["can_roll"] = used < 5 && ServerState.Now >= p.NextRollAt, ["next_roll"] = (int)Math.Max(0, p.NextRollAt - ServerState.Now), ["max_roll_per_day"] = 5,
            };
        }
    }
}
