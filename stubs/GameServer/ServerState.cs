// Stand-in for the game server's database: players, their heroes, equipment, mail and progress, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    // Item ids as the game uses them (Game.Runtime.ResourceType): 10xxxx heroes, 2xxxxx equipment (20 weapon, 21 backpack,
    // 22 gloves, 23 armor, 24 boots, 25 necklace, 26 hat), 30100x upgrade materials, 4010xx/4020xx currencies, 7xxxxx boxes.
    public static class Items
    {
        public const int Energy = 401001, Gold = 401002, Gem = 402001, GuildTrophy = 402002;
        public const int HeroMaterial = 301001, WeaponMaterial = 301002, EquipmentMaterial = 301003;

        public static bool IsHero(int id) => id >= 100000 && id < 200000;
        public static bool IsEquipment(int id) => id >= 200000 && id < 300000;

        // CombatSystem.Core.EquipmentType of an equipment id.
        public static int EquipmentType(int id) => (id / 10000 % 10) switch { 0 => 1, 1 => 7, 2 => 3, 3 => 4, 4 => 5, 5 => 6, 6 => 8, _ => 0 };

        public static string Name(int id) => id switch
        {
            Energy => "Energy", Gold => "Gold", Gem => "Diamond", GuildTrophy => "Guild Trophy", HeroMaterial => "Hero Upgrade",
            WeaponMaterial => "Weapon Upgrade", EquipmentMaterial => "Equipment Upgrade", 701001 => "Normal Chest", _ => null
        };
    }

    public class PlayerMaterials { public int hero; public int weapon; public int equipment; }
    public class PlayerBox { public int id; public int amount; }
    public class PlayerRename { public int used; public int total = 1; }
    public class PlayerExtra { public string nickname; public string avatar_code; public string leaderboard_intro; public int envelope; public string air_bridge_id; public string air_bridge_channel; }

    // A player; serialized as the game's DataMyInfo. Server-only bookkeeping is [JsonIgnore].
    public class Player
    {
        public int id;
        public string name;
        public string email;
        public string address;
        public string mirai_id;
        public string guest_id;
        public bool is_banned;
        public int gold;
        public int gem;
        public int energy;
        public PlayerMaterials upgrade_material = new PlayerMaterials();
        public int last_update_energy;
        public List<int> game_feature_unlocked = new List<int>();
        public List<PlayerBox> boxes = new List<PlayerBox>();
        public int mirai_point;
        public string ref_code;
        public string ref_from_user_id;
        public List<string> achievement = new List<string>();
        public PlayerRename free_rename = new PlayerRename();
        public string game_data;
        public PlayerExtra extra_data = new PlayerExtra();
        public JObject user_guild_profile;

        [JsonIgnore] public string MiraiToken;
        [JsonIgnore] public string GuildId;
        [JsonIgnore] public string GuildRole;
        [JsonIgnore] public int GuildTrophy, DonatedToday;
        [JsonIgnore] public long JoinedGuildAt, DonateDate;
        [JsonIgnore] public Dictionary<string, int> Counters = new Dictionary<string, int>();
        [JsonIgnore] public HashSet<string> Claimed = new HashSet<string>();
        [JsonIgnore] public int DailyDaysClaimed;
        [JsonIgnore] public string DailyLastClaim;
        [JsonIgnore] public long NextRollAt;

        [JsonIgnore] public string DisplayName => string.IsNullOrEmpty(extra_data.nickname) ? name ?? $"User {id}" : extra_data.nickname;
        public int Count(string key) => Counters.TryGetValue(key, out var v) ? v : 0;
        public void AddCount(string key, int amount = 1) => Counters[key] = Count(key) + amount;
    }

    public class Hero
    {
        public int id, ingame_id, owner_id, level = 1, rarity = 1, default_skin_id;
        public string hero_type = "Melee", hero_class = "Warrior";
        public bool default_own, shown;
        [JsonIgnore] public List<int> Equipped = new List<int>();
    }

    public class Equip
    {
        public int id, ingame_id, owner_id, equipment_type, level = 1, rarity = 1;
        public bool is_new = true;
    }

    public class Mail
    {
        public int id;
        public int owner;
        public bool claimed, seen;
        public string title, text;
        public long created_time;
        public List<(int item, int quantity, int rarity)> Items = new List<(int, int, int)>();
    }

    public class GameSession
    {
        public int id, user_id, dungeon_id, floor_count;
        public string kind, event_id, challenge_id;
        public bool ended;
        public int damage, boss_id, hero_id;
    }

    public class GuildRecord
    {
        public string id, symbol = "symbol_1", description = "", image = "guild_1";
        public int owner_id, trophy, coin_donated, gem_donated, level = 1;
        public List<int> Members = new List<int>();
        public string name => Mirai.GuildTechServer.Guild(id)?.name;
        public Dictionary<int, int> BossHp = new Dictionary<int, int>();
        public Dictionary<int, Dictionary<int, int>> BossDamage = new Dictionary<int, Dictionary<int, int>>();
    }

    public class ShopBundle
    {
        public string id, name, pack = "", sectionId = "1";
        public bool useGameItem;
        public int itemTypePrice, price, limit;
        public float storePrice;
        // "daily" or "weekly": the limit holds for that period, then the pack is on sale again (else for all time).
        public string limitType;
        // Given free, once, to a player who has made a store purchase.
        public bool firstPurchaseReward;
        public List<(int item, int amount, int rarity)> Items = new List<(int, int, int)>();
    }

    public partial class ServerState
    {
        public readonly Dictionary<int, Player> Players = new Dictionary<int, Player>();
        public readonly Dictionary<string, int> AccessTokens = new Dictionary<string, int>();
        public readonly Dictionary<string, int> RefreshTokens = new Dictionary<string, int>();
        public readonly Dictionary<int, Hero> Heroes = new Dictionary<int, Hero>();
        public readonly Dictionary<int, Equip> Equips = new Dictionary<int, Equip>();
        public readonly Dictionary<int, Mail> Mails = new Dictionary<int, Mail>();
        public readonly Dictionary<int, GameSession> Games = new Dictionary<int, GameSession>();
        public readonly Dictionary<string, GuildRecord> Guilds = new Dictionary<string, GuildRecord>();
        public readonly List<JObject> TrackingLogs = new List<JObject>();
        // Best run per event and player: (floor, time); monster-defeat kills per event and player; dungeon progress per player.
        public readonly Dictionary<string, Dictionary<int, (int floor, int time, string hero)>> EventScores = new Dictionary<string, Dictionary<int, (int, int, string)>>();
        public readonly Dictionary<string, Dictionary<int, int>> MonsterKills = new Dictionary<string, Dictionary<int, int>>();
        public readonly Dictionary<(int user, int dungeon), (int maxLevel, int rewardClaimed)> DungeonProgress = new Dictionary<(int, int), (int, int)>();
        public readonly Dictionary<string, Dictionary<int, (long time, int hero)>> AdventureRanks = new Dictionary<string, Dictionary<int, (long, int)>>();
        // World boss: hp left per boss and total damage per boss and player (with the hero used last).
        public readonly Dictionary<int, int> WorldBossHp = new Dictionary<int, int>();
        public readonly Dictionary<int, Dictionary<int, (int damage, int hero)>> WorldBossDamage = new Dictionary<int, Dictionary<int, (int, int)>>();
        public readonly Dictionary<string, ShopBundle> Shop = new Dictionary<string, ShopBundle>();
        public readonly Dictionary<(int user, string bundle), int> Purchases = new Dictionary<(int, string), int>();
        public readonly Dictionary<(int user, string item), int> EventShopBuys = new Dictionary<(int, string), int>();

        private int nextId = 1;
        public int NewId() => nextId++;

        public ServerState()
        {
            // A player who exists before anyone logs in: owner of the referral code "PETOPIA".
            var petopia = NewPlayer(null, null);
            petopia.extra_data.nickname = "Petopia";
            petopia.ref_code = "PETOPIA";
            SeedShop();
            foreach (var boss in WorldBosses) WorldBossHp[boss.id] = boss.hp;
        }

        public static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        public static string Today => DateTime.UtcNow.ToString("yyyy-MM-dd");
        public static long TodayStart => new DateTimeOffset(DateTime.UtcNow.Date, TimeSpan.Zero).ToUnixTimeSeconds();

        public Player PlayerByToken(string token)
            => !string.IsNullOrEmpty(token) && AccessTokens.TryGetValue(token, out var id) && Players.TryGetValue(id, out var p) ? p : null;

        // Energy comes back by 1 every 5 minutes up to 100 (counted from last_update_energy, as the game shows it).
        public void Regenerate(Player p)
        {
            if (p.energy >= 100) { p.last_update_energy = (int)Now; return; }
            long gained = (Now - p.last_update_energy) / 300;
            if (gained <= 0) return;
            p.energy = (int)Math.Min(100, p.energy + gained);
            p.last_update_energy += (int)(gained * 300);
        }

        private static string Base64Url(string text) => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        public Player PlayerById(int id) => Players.TryGetValue(id, out var p) ? p : throw ApiError.NotFound("User not found");

        // The access token is JWT-shaped, as the game reads its "exp" to know when to refresh it; it holds for a day.
        public JObject IssueTokens(Player player)
        {
            string access = Base64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "."
                + Base64Url(new JObject { ["sub"] = player.id, ["exp"] = Now + 86400 }.ToString(Formatting.None)) + "." + Guid.NewGuid().ToString("N");
            string refresh = Guid.NewGuid().ToString("N");
            AccessTokens[access] = player.id;
            RefreshTokens[refresh] = player.id;
            return new JObject { ["access_token"] = access, ["refresh_token"] = refresh };
        }

        // New player: 2000 gold, 200 gems, 100 energy, 5 of each upgrade material, one chest, two heroes (the first shown,
        // wearing a pistol), three more pieces of equipment and two mails.
        public Player NewPlayer(string deviceId, string miraiToken)
        {
            var p = new Player { id = NewId(), guest_id = deviceId, MiraiToken = miraiToken, gold = 2000, gem = 200, energy = 100 };
            p.name = $"User {p.id}";
            p.last_update_energy = (int)Now;
            p.upgrade_material = new PlayerMaterials { hero = 5, weapon = 5, equipment = 5 };
            p.boxes.Add(new PlayerBox { id = 701001, amount = 1 });
            if (miraiToken != null) p.mirai_id = MiraiIdOf(miraiToken);
            Players[p.id] = p;
            var first = AddHero(p, 101001);
            first.shown = first.default_own = true;
            AddHero(p, 101002);
            first.Equipped.Add(AddEquip(p, 201001, 1).id);
            AddEquip(p, 231001, 1);
            AddEquip(p, 231002, 1);
            AddEquip(p, 241001, 1);
            AddMail(p, "Welcome to Petopia!", "Here is a gift to start your adventure.", (Items.Gem, 100, 0));
            AddMail(p, "Patch notes", "World boss season 1 is open.");
            return p;
        }

        // The Mirai user id a Mirai token stands for (the Mirai stand-in's tokens read "mirai.<userId>.<serial>").
        public static string MiraiIdOf(string token)
        {
            var parts = token.Split('.');
            if (parts.Length == 3 && parts[0] == "mirai") return parts[1];
            using (var sha = System.Security.Cryptography.SHA256.Create())
                return "mirai-" + BitConverter.ToString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(token))).Replace("-", "").Substring(0, 12).ToLowerInvariant();
        }

        public Hero AddHero(Player p, int ingameId)
        {
            var hero = new Hero { id = NewId(), ingame_id = ingameId, owner_id = p.id, default_skin_id = ingameId };
            Heroes[hero.id] = hero;
            return hero;
        }

        public Equip AddEquip(Player p, int ingameId, int rarity)
        {
            var e = new Equip { id = NewId(), ingame_id = ingameId, owner_id = p.id, equipment_type = Items.EquipmentType(ingameId), rarity = Math.Max(1, rarity) };
            Equips[e.id] = e;
            return e;
        }

        public Mail AddMail(Player p, string title, string text, params (int, int, int)[] items)
        {
            var mail = new Mail { id = NewId(), owner = p.id, title = title, text = text, created_time = Now };
            mail.Items.AddRange(items);
            Mails[mail.id] = mail;
            return mail;
        }

        public IEnumerable<Hero> HeroesOf(Player p) => Heroes.Values.Where(h => h.owner_id == p.id).OrderBy(h => h.id);
        public IEnumerable<Equip> EquipsOf(Player p) => Equips.Values.Where(e => e.owner_id == p.id).OrderBy(e => e.id);

        public Hero OwnHero(Player p, int heroId)
            => Heroes.TryGetValue(heroId, out var h) && h.owner_id == p.id ? h : throw ApiError.Bad("This hero is not yours");

        public Equip OwnEquip(Player p, int equipId)
            => Equips.TryGetValue(equipId, out var e) && e.owner_id == p.id ? e : throw ApiError.Bad("This equipment is not yours");

        public bool IsWorn(Equip e) => Heroes.Values.Any(h => h.Equipped.Contains(e.id));

        // Gives an item the way the game's rewards name it; answers what was given as (id, amount, rarity).
        public (int id, int amount, int rarity) Give(Player p, int item, int amount, int rarity = 0)
        {
            if (item == Items.Gold) p.gold += amount;
            else if (item == Items.Gem) p.gem += amount;
            else if (item == Items.Energy) p.energy += amount;
            else if (item == Items.HeroMaterial) p.upgrade_material.hero += amount;
            else if (item == Items.WeaponMaterial) p.upgrade_material.weapon += amount;
            else if (item == Items.EquipmentMaterial) p.upgrade_material.equipment += amount;
            else if (item == Items.GuildTrophy) { p.GuildTrophy += amount; if (p.GuildId != null) Guilds[p.GuildId].trophy += amount; }
            else if (Items.IsHero(item)) { if (!HeroesOf(p).Any(h => h.ingame_id == item)) AddHero(p, item); }
            else if (Items.IsEquipment(item)) for (int i = 0; i < amount; i++) AddEquip(p, item, rarity);
            else
            {
                var box = p.boxes.FirstOrDefault(b => b.id == item);
                if (box == null) p.boxes.Add(box = new PlayerBox { id = item });
                box.amount += amount;
            }
            return (item, amount, rarity);
        }

        public int Balance(Player p, int item) => item switch
        {
            Items.Gold => p.gold, Items.Gem => p.gem, Items.Energy => p.energy, Items.HeroMaterial => p.upgrade_material.hero,
            Items.WeaponMaterial => p.upgrade_material.weapon, Items.EquipmentMaterial => p.upgrade_material.equipment,
            _ => p.boxes.FirstOrDefault(b => b.id == item)?.amount ?? 0
        };

        // Takes a price; refused (nothing taken) when the player has less.
        public void Spend(Player p, int item, int amount)
        {
            if (amount < 0) throw ApiError.Bad("Invalid amount");
            if (Balance(p, item) < amount) throw ApiError.Bad($"Not enough {Items.Name(item) ?? item.ToString()}");
            Give(p, item, -amount);
        }

        public static JArray GiftList(IEnumerable<(int id, int amount, int rarity)> given)
            => new JArray(given.Select(g => new JObject { ["id"] = g.id.ToString(), ["amount"] = g.amount, ["rarity"] = g.rarity }));

        // ---- projections in the game's DTO shapes ----

        public JObject MyInfo(Player p)
        {
            var json = JObject.FromObject(p);
            if (p.GuildId != null && Guilds.TryGetValue(p.GuildId, out var g))
            {
                json["user_guild_profile"] = new JObject
                {
                    ["id"] = p.id, ["guild_id"] = g.id, ["user_id"] = p.id, ["trophy"] = p.GuildTrophy, ["role"] = p.GuildRole, ["is_banned"] = false,
                    ["extra_data"] = new JObject { ["join_time"] = p.JoinedGuildAt, ["donate"] = new JObject { ["date"] = p.DonateDate, ["trophy_amount"] = p.DonateDate >= TodayStart ? p.DonatedToday : 0 } },
                    ["guild"] = new JObject { ["id"] = g.id, ["name"] = g.name, ["trophy"] = g.trophy, ["guild_symbol"] = g.symbol },
                };
            }
            return json;
        }

        public JObject UserCard(Player p) => new JObject
        {
            ["id"] = p.id, ["name"] = p.DisplayName, ["mirai_id"] = p.mirai_id,
            ["extra_data"] = new JObject
            {
                ["nickname"] = p.extra_data.nickname, ["avatar_code"] = p.extra_data.avatar_code, ["leaderboard_intro"] = p.extra_data.leaderboard_intro,
                ["guild_id"] = p.GuildId, ["guild_name"] = p.GuildId != null ? Guilds[p.GuildId].name : null,
            },
        };

        public JObject EquipJson(Equip e) => JObject.FromObject(e);

        public JObject HeroJson(Hero h)
        {
            var json = JObject.FromObject(h);
            json["equipped"] = new JArray(h.Equipped.Where(Equips.ContainsKey).Select(id => Equips[id]).Select(e => new JObject
            {
                ["id"] = e.id, ["hero_id"] = h.id, ["equipment_id"] = e.ingame_id, ["equipment_type"] = e.equipment_type, ["equipment"] = EquipJson(e),
            }));
            json["nft_data"] = new JObject { ["test_nft_rarity"] = 0, ["nft_rarity"] = null, ["statsTemp"] = new JArray(), ["passive_skill_ids"] = new JArray() };
            json["nft_id"] = null;
            return json;
        }

        public JObject Page<T>(IEnumerable<T> all, int offset, int limit, Func<T, JToken> map)
        {
            var list = all.ToList();
            return new JObject { ["offset"] = offset, ["limit"] = limit, ["total"] = list.Count, ["data"] = new JArray(list.Skip(offset).Take(limit).Select(map)) };
        }

        // A leaderboard row's user part: {id, name (the name the player goes by), extra_data{nickname, avatar_code, leaderboard_intro}}.
        public JObject RankUser(int userId)
        {
            var p = Players.TryGetValue(userId, out var found) ? found : null;
            return new JObject
            {
                ["id"] = userId, ["name"] = p?.DisplayName,
                ["extra_data"] = new JObject { ["nickname"] = p?.extra_data.nickname, ["avatar_code"] = p?.extra_data.avatar_code, ["leaderboard_intro"] = p?.extra_data.leaderboard_intro },
            };
        }

        public JObject RankGuild(int userId)
        {
            if (!Players.TryGetValue(userId, out var p) || p.GuildId == null) return null;
            var g = Guilds[p.GuildId];
            return new JObject { ["id"] = g.id, ["name"] = g.name, ["level"] = g.level, ["rank"] = 0, ["avatar"] = g.image, ["extra_data"] = new JObject { ["description"] = g.description, ["guild_symbol"] = g.symbol } };
        }
    }
}
