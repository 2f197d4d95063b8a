// Stand-in for the game server's heroes and equipment: upgrades, equipping, extraction, rerolls and chests.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    // Cost rules (the game's upgrade tables are client data the server cannot read, so simple formulas):
    // hero level-up: 100 gold x current level, up to level 60;
    // hero rarity-up: 10 hero upgrade materials x current rarity and 500 gold x current rarity, up to rarity 5;
    // equipment level-up: 50 gold x current level and 1 weapon (weapons) or equipment upgrade material, up to level 60;
    // equipment rarity-up: burns at least one other unworn piece of the same slot, up to rarity 5;
    // extraction: an unworn piece gives back 2 x rarity + (level - 1) of its upgrade material.
    public static class HeroRoutes
    {
        public const int MaxLevel = 60, MaxRarity = 5;

        public static void Map(Routes r)
        {
            var s = r.State;

            r.Get("/v1/hero", q => s.Page(s.HeroesOf(q.Player), q.QueryInt("offset", 0), q.QueryInt("limit", 10), s.HeroJson));
            r.Get("/v1/hero/{heroId}", q => s.Heroes.TryGetValue(q.RouteInt("heroId"), out var h) ? s.HeroJson(h) : throw ApiError.NotFound("Hero not found"));
            r.Post("/v1/hero/level-up", q =>
            {
                var hero = s.OwnHero(q.Player, q.Int("hero_id"));
                if (hero.level >= MaxLevel) throw ApiError.Bad("This hero is at the highest level");
                s.Spend(q.Player, Items.Gold, 100 * hero.level);
                hero.level++;
                return s.HeroJson(hero);
            });
            r.Post("/v1/hero/rarity-up", q =>
            {
                var hero = s.OwnHero(q.Player, q.Int("hero_id"));
                if (hero.rarity >= MaxRarity) throw ApiError.Bad("This hero is at the highest rarity");
                if (q.Player.upgrade_material.hero < 10 * hero.rarity) throw ApiError.Bad("Not enough hero upgrade material");
                s.Spend(q.Player, Items.Gold, 500 * hero.rarity);
                s.Spend(q.Player, Items.HeroMaterial, 10 * hero.rarity);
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
                if (equip.level >= MaxLevel) throw ApiError.Bad("This equipment is at the highest level");
                int material = equip.equipment_type == 1 ? Items.WeaponMaterial : Items.EquipmentMaterial;
                if (s.Balance(q.Player, material) < 1) throw ApiError.Bad($"Not enough {Items.Name(material)}");
                s.Spend(q.Player, Items.Gold, 50 * equip.level);
                s.Spend(q.Player, material, 1);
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
                    int material = e.equipment_type == 1 ? Items.WeaponMaterial : Items.EquipmentMaterial;
                    int amount = 2 * e.rarity + e.level - 1;
                    s.Equips.Remove(e.id);
                    s.Give(q.Player, material, amount);
                    data.Add(new JObject { ["id"] = material, ["amount"] = amount });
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

            // A chest opens into 200 gold and one armor piece.
            r.Post("/v1/box/open", q =>
            {
                int box = int.TryParse(q.Str("box_id"), out var b) ? b : throw ApiError.Bad("'box_id' is required");
                int amount = q.Int("amount");
                if (amount <= 0) throw ApiError.Bad("Invalid amount");
                s.Spend(q.Player, box, amount);
                var rewards = new JArray();
                for (int i = 0; i < amount; i++)
                {
                    s.Give(q.Player, Items.Gold, 200);
                    s.Give(q.Player, 231001, 1, 1);
                    rewards.Add(new JObject { ["id"] = Items.Gold, ["amount"] = 200, ["rarity"] = 0 });
                    rewards.Add(new JObject { ["id"] = 231001, ["amount"] = 1, ["rarity"] = 1 });
                }
                return rewards;
            });
        }

        private static Hero[] Wearers(ServerState s, Player player, Hero hero, Equip equip)
            => equip.equipment_type == 1 ? new[] { hero } : s.HeroesOf(player).ToArray();
    }
}
