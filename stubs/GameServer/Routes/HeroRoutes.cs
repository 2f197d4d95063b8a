// Stand-in for the game server's heroes and equipment: upgrades, equipping, extraction, rerolls and chests.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    // Cost rules: a hero's level-up and rarity-up and an equipment level-up cost what the game's upgrade tables say for the
    // level or rarity reached (GameData), a hero levels up to the highest level of its rarity;
    // equipment rarity-up: burns at least one other unworn piece of the same slot, up to rarity 5;
    // extraction: an unworn piece gives back what its level and rarity give when detached (GameData).
    public static class HeroRoutes
    {
        public const int MaxRarity = 5;

        public static void Map(Routes r)
        {
            var s = r.State;

            r.Get("/v1/hero", q => s.Page(s.HeroesOf(q.Player), q.QueryInt("offset", 0), q.QueryInt("limit", 10), s.HeroJson));
            r.Get("/v1/hero/{heroId}", q => s.Heroes.TryGetValue(q.RouteInt("heroId"), out var h) ? s.HeroJson(h) : throw ApiError.NotFound("Hero not found"));
            r.Post("/v1/hero/level-up", q =>
            {
                var hero = s.OwnHero(q.Player, q.Int("hero_id"));
                var cost = hero.level < GameData.MaxLevel(hero.rarity) ? GameData.HeroLevelUp(hero.ingame_id, hero.level + 1) : null;
                if (cost == null) throw ApiError.Bad("This hero is at the highest level");
                Pay(s, q.Player, cost);
                hero.level++;
                return s.HeroJson(hero);
            });
            r.Post("/v1/hero/rarity-up", q =>
            {
                var hero = s.OwnHero(q.Player, q.Int("hero_id"));
                var cost = GameData.HeroRarityUp(hero.ingame_id, hero.rarity + 1);
                if (cost == null) throw ApiError.Bad("This hero is at the highest rarity");
                Pay(s, q.Player, cost);
                hero.rarity++;
                return s.HeroJson(hero);
            });
            // The shown (selected) hero is the one other players see on the profile.
            r.Post("/v1/hero/select", q =>
            {
                var hero = s.OwnHero(q.Player, q.Int("hero_id"));
                bool shown = q.Token("shown") == null || q.Bool("shown");
                foreach (var h in s.HeroesOf(q.Player)) h.shown = shown ? h == hero : h.shown && h != hero;
                return s.HeroJson(hero);
            });

            r.Get("/v1/equipment", q => s.Page(s.EquipsOf(q.Player), q.QueryInt("offset", 0), q.QueryInt("limit", 50), e => s.EquipJson(e)));
            // Equipping puts the piece in its slot, replacing what the slot held: a weapon on this hero only; an armor piece
            // on every hero of the player (the game shares armor between its heroes and swaps weapons per hero).
            r.Post("/v1/equipment/equip", q =>
            {
                var hero = s.OwnHero(q.Player, q.Int("hero_id"));
                var equip = s.OwnEquip(q.Player, q.Int("equipment_id"));
                foreach (var h in Wearers(s, q.Player, hero, equip))
                {
                    h.Equipped.RemoveAll(id => s.Equips.TryGetValue(id, out var e) && e.equipment_type == equip.equipment_type);
                    h.Equipped.Add(equip.id);
                }
                equip.is_new = false;
                return s.HeroJson(hero);
            });
            r.Post("/v1/equipment/unequip", q =>
            {
                var hero = s.OwnHero(q.Player, q.Int("hero_id"));
                var equip = s.OwnEquip(q.Player, q.Int("equipment_id"));
                if (!hero.Equipped.Contains(equip.id)) throw ApiError.Bad("This hero does not wear this equipment");
                foreach (var h in Wearers(s, q.Player, hero, equip)) h.Equipped.Remove(equip.id);
                return s.HeroJson(hero);
            });
            r.Post("/v1/equipment/level-up", q =>
            {
                var equip = s.OwnEquip(q.Player, q.Int("equipment_id"));
                var cost = equip.level < GameData.MaxLevel(equip.rarity) ? GameData.EquipLevelUp(equip.ingame_id, equip.level + 1) : null;
                if (cost == null) throw ApiError.Bad("This equipment is at the highest level");
                Pay(s, q.Player, cost);
                equip.level++;
                return s.EquipJson(equip);
            });
            r.Post("/v1/equipment/rarity-up", q =>
            {
                var equip = s.OwnEquip(q.Player, q.Int("equipment_id"));
                var burn = (q.Get<int[]>("burn_ids") ?? Array.Empty<int>()).Distinct().Select(id => s.OwnEquip(q.Player, id)).ToList();
                if (equip.rarity >= MaxRarity) throw ApiError.Bad("This equipment is at the highest rarity");
                if (burn.Count == 0) throw ApiError.Bad("Choose equipment to burn");
                if (burn.Any(b => b == equip || b.equipment_type != equip.equipment_type)) throw ApiError.Bad("Burn only other equipment of the same kind");
                if (burn.Any(s.IsWorn)) throw ApiError.Bad("Equipment worn by a hero cannot be burned");
                foreach (var b in burn) s.Equips.Remove(b.id);
                equip.rarity++;
                return s.EquipJson(equip);
            });
            r.Post("/v1/equipment/extract", q =>
            {
                var pieces = (q.Get<int[]>("equipment_ids") ?? Array.Empty<int>()).Distinct().Select(id => s.OwnEquip(q.Player, id)).ToList();
                if (pieces.Count == 0) throw ApiError.Bad("Choose equipment to extract");
                if (pieces.Any(s.IsWorn)) throw ApiError.Bad("Equipment worn by a hero cannot be extracted");
                var data = new JArray();
                foreach (var e in pieces)
                {
                    foreach (var (material, amount) in GameData.EquipDetach(e.ingame_id, e.level, e.rarity))
                    {
                        s.Give(q.Player, material, amount);
                        data.Add(new JObject { ["id"] = material, ["amount"] = amount });
                    }
                    s.Equips.Remove(e.id);
                }
                return new JObject { ["data"] = data };
            });
            r.Post("/v1/equipment/is-new", q => { s.OwnEquip(q.Player, q.Int("equipment_id")).is_new = q.Bool("is_new"); return true; });

            // Buff rerolls in play: by gems (10 each), at most 3 per game day.
            r.Get("/v1/reroll/configs", q => new JArray(new JObject
            {
                ["RerollLimit"] = 3, ["RerollID"] = "reroll-1", ["AdsItemByName"] = "reroll_buff", ["RerollByAds"] = true, ["RerollByGem"] = true, ["AdsPrice"] = 1, ["GemPrice"] = 10, ["ID"] = 1,
            }));
            r.Post("/v1/reroll", q =>
            {
                if (q.Str("config_id") != "reroll-1" && q.Str("config_id") != "1") throw ApiError.NotFound("Reroll config not found");
                string key = "reroll:" + ServerState.Today;
                if (q.Player.Count(key) >= 3) throw ApiError.Bad("No reroll left today");
                s.Spend(q.Player, Items.Gem, 10);
                q.Player.AddCount(key);
                return true;
            });

            // A box opens into what its item pack holds (GameData.BoxContents), once per box opened.
            r.Post("/v1/box/open", q =>
            {
                int box = int.TryParse(q.Str("box_id"), out var b) ? b : throw ApiError.Bad("'box_id' is required");
                int amount = q.Int("amount");
                if (amount <= 0) throw ApiError.Bad("Invalid amount");
                var contents = GameData.BoxContents(box) ?? throw ApiError.Bad("This item is no box");
                s.Spend(q.Player, box, amount);
                var rewards = new JArray();
                for (int i = 0; i < amount; i++)
                    foreach (var (id, count, rarity) in contents)
                    {
                        s.Give(q.Player, id, count, rarity);
                        rewards.Add(new JObject { ["id"] = id, ["amount"] = count, ["rarity"] = rarity });
                    }
                return rewards;
            });
        }

        // Takes every item of a cost, or nothing when the player is short of one.
        private static void Pay(ServerState s, Player player, System.Collections.Generic.List<(int item, int count)> cost)
        {
            foreach (var (item, count) in cost)
                if (s.Balance(player, item) < count) throw ApiError.Bad($"Not enough {Items.Name(item) ?? item.ToString()}");
            foreach (var (item, count) in cost) s.Spend(player, item, count);
        }

        private static Hero[] Wearers(ServerState s, Player player, Hero hero, Equip equip)
            => equip.equipment_type == 1 ? new[] { hero } : s.HeroesOf(player).ToArray();
    }
}
