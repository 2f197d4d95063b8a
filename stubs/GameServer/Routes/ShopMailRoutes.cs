// Stand-in for the game server's shop (game-currency and ad packs; store packs paid only through the Unity Purchasing stand-in) and mailbox.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class ServerState
    {
        // Receipts already turned into items (a store transaction is delivered once).
        public readonly HashSet<string> StoreTransactions = new HashSet<string>();

        // Shop sections: 1 gold (game currency or an ad), 2 special store packs, 3 one-off packs (main-menu buttons), 4 energy,
        // 5 the special-offer window's packs (its first-purchase reward, daily and weekly packs).
        // A pack with a game-currency price of 0 is paid by watching an ad.
        private void SeedShop()
        {
            void Add(ShopBundle b) => Shop[b.id] = b;
            Add(new ShopBundle { id = "gold_pile", name = "Gold pile", useGameItem = true, itemTypePrice = Items.Gem, price = 50, Items = { (Items.Gold, 1000, 0) } });
            Add(new ShopBundle { id = "gold_ad", name = "Free gold", useGameItem = true, limit = 3, Items = { (Items.Gold, 200, 0) } });
            Add(new ShopBundle { id = "beginer_pack", name = "Beginner pack", pack = "special", sectionId = "2", storePrice = 0.99f, limit = 1, Items = { (Items.Gem, 500, 0), (103001, 1, 0), (251001, 1, 2) } });
            Add(new ShopBundle { id = "gold_package", name = "Gold pack", sectionId = "3", useGameItem = true, itemTypePrice = Items.Gem, price = 100, limit = 1, Items = { (Items.Gold, 5000, 0) } });
            Add(new ShopBundle { id = "material_package_01", name = "Material pack", sectionId = "3", useGameItem = true, itemTypePrice = Items.Gold, price = 1000, limit = 1, Items = { (Items.EquipmentMaterial, 5, 0), (Items.WeaponMaterial, 5, 0) } });
            Add(new ShopBundle { id = "hero_jack", name = "Jack", sectionId = "3", useGameItem = true, itemTypePrice = Items.Gem, price = 300, limit = 1, Items = { (101002, 1, 0) } });
            Add(new ShopBundle { id = "energy_package", name = "Energy pack", sectionId = "4", useGameItem = true, itemTypePrice = Items.Gem, price = 20, Items = { (Items.Energy, 50, 0) } });
            Add(new ShopBundle { id = "first_purchase_reward", name = "First purchase reward", sectionId = "5", useGameItem = true, firstPurchaseReward = true, limit = 1, Items = { (Items.Gem, 300, 0), (Items.Gold, 3000, 0) } });
            Add(new ShopBundle { id = "daily_pack_free", name = "Daily free pack", sectionId = "5", useGameItem = true, limit = 1, limitType = "daily", Items = { (Items.Gold, 500, 0) } });
            Add(new ShopBundle { id = "daily_pack_gems", name = "Daily pack", sectionId = "5", useGameItem = true, itemTypePrice = Items.Gem, price = 30, limit = 1, limitType = "daily", Items = { (Items.Energy, 30, 0), (Items.HeroMaterial, 5, 0) } });
            Add(new ShopBundle { id = "weekly_pack_gold", name = "Weekly pack", sectionId = "5", useGameItem = true, itemTypePrice = Items.Gold, price = 5000, limit = 1, limitType = "weekly", Items = { (Items.EquipmentMaterial, 20, 0), (Items.WeaponMaterial, 20, 0) } });
            Add(new ShopBundle { id = "weekly_pack_store", name = "Weekly gem pack", sectionId = "5", storePrice = 4.99f, limit = 1, limitType = "weekly", Items = { (Items.Gem, 1000, 0) } });
        }

        public static bool IsAdPack(ShopBundle b) => b.useGameItem && b.price == 0 && !b.firstPurchaseReward;

        // The first-purchase reward is on sale once the player has bought a pack in the store.
        public bool OnSale(Player p, ShopBundle b) => !b.firstPurchaseReward || Purchases.Keys.Any(k => k.user == p.id && Shop.TryGetValue(k.bundle, out var x) && !x.useGameItem);
    }

    public static class ShopMailRoutes
    {
        public static void Map(Routes r)
        {
            var s = r.State;

            r.Get("/v1/shop", q => new JObject
            {
                ["sectionDatas"] = new JArray(
                    Section(1, "Gold", "default", "grid", true), Section(2, "Special packs", "special", "special", true),
                    Section(3, "One-off packs", "default", "horizontal", false), Section(4, "Energy", "default", "horizontal", false), Section(5, "Special offers", "default", "horizontal", false)),
                ["bundleDatas"] = new JArray(s.Shop.Values.Where(b => s.OnSale(q.Player, b)).Select(b => BundleJson(s, q.Player, b))),
                ["purchased"] = new JArray(s.Purchases.Where(kv => kv.Key.user == q.Player.id).Select(kv => kv.Key.bundle)),
            });
            r.Get("/v1/shop/{bundleId}", q => BundleJson(s, q.Player, Bundle(s, q.Route("bundleId"))));
            // A game-currency pack: its price is taken and its items given; refused when the player is short or at the limit.
            r.Post("/v1/shop/buy", q =>
            {
                var b = Bundle(s, q.Str("bundle_id"));
                if (!b.useGameItem) throw ApiError.Bad("This pack is sold in the store");
                if (!s.OnSale(q.Player, b)) throw ApiError.Bad("Make a purchase in the store first");
                CheckLimit(s, q.Player, b);
                if (!ServerState.IsAdPack(b)) s.Spend(q.Player, b.itemTypePrice, b.price);
                return Deliver(s, q.Player, b, ServerState.IsAdPack(b) ? "ad" : "game");
            });
            // Store purchases: only a receipt of the Unity Purchasing stand-in is valid ({"Store":"StandIn","TransactionID","Payload":
            // product code}), each once; it gives the pack of that product. Test purchases, Razer and the Mirai web shop stay unpaid.
            r.Post("/v1/shop/verify-iap", q =>
            {
                JObject receipt;
                try { receipt = JObject.Parse(q.Need("receipt")); } catch (Newtonsoft.Json.JsonException) { receipt = null; }
                string transaction = (string)receipt?["TransactionID"], product = (string)receipt?["Payload"];
                var b = s.Shop.Values.FirstOrDefault(x => !x.useGameItem && ProductCode(x) == product);
                if ((string)receipt?["Store"] != "StandIn" || string.IsNullOrEmpty(transaction) || b == null) throw ApiError.Bad("The purchase receipt could not be verified");
                if (s.StoreTransactions.Contains(transaction)) throw ApiError.Bad("This purchase was already delivered");
                CheckLimit(s, q.Player, b);
                s.StoreTransactions.Add(transaction);
                return Deliver(s, q.Player, b, q.Str("source") ?? "android");
            });
            r.Post("/v1/shop/buy-test", q => { Bundle(s, q.Str("bundle_id")); throw ApiError.Bad("Test purchases are not available on this server"); });
            r.Post("/v1/shop/buy-razer", q => throw ApiError.Bad("Razer payments are not available on this server"));
            r.Get("/v1/shop/verify-razer-receipt", q => throw ApiError.Bad("The purchase receipt could not be verified"));
            // A Mirai web shop token's link ends with the pack it sold: its name and its first item.
            r.Get("/v1/shop/mirai-token-uri", q =>
            {
                var b = Bundle(s, q.Query("uri")?.TrimEnd('/').Split('/').Last());
                return new JObject { ["name"] = b.name, ["image"] = q.Query("uri"), ["data"] = new JObject { ["item_id"] = b.Items[0].item.ToString(), ["amount"] = b.Items[0].amount } };
            });

            // ---- mail: newest first; start/end select a page; claiming gives the items once; deleting removes ----
            r.Get("/v1/mail", q =>
            {
                int start = Math.Max(0, q.QueryInt("start", 0)), end = Math.Max(start, q.QueryInt("end", start + 30));
                bool? seen = q.QueryBool("seen"), isNew = q.QueryBool("new");
                var mails = MailsOf(s, q.Player).Where(m => (seen == null || m.seen == seen) && (isNew == null || !m.seen == isNew));
                return s.Page(mails, start, end - start, m => MailJson(m));
            });
            r.Get("/v1/mail/{mailId}", q =>
            {
                var mail = OwnMail(s, q.Player, q.RouteInt("mailId"));
                mail.seen = true;
                var json = MailJson(mail);
                json["mail"] = new JObject { ["created_time"] = mail.created_time, ["data"] = new JObject { ["title"] = mail.title, ["text"] = mail.text, ["items"] = ItemsJson(mail) } };
                return json;
            });
            r.Post("/v1/mail/claim", q => { Claim(s, q.Player, OwnMail(s, q.Player, q.Int("mail_id"))); return new JObject(); });
            r.Post("/v1/mail/claim-all", q =>
            {
                var claimable = MailsOf(s, q.Player).Where(m => !m.claimed && m.Items.Count > 0).ToList();
                if (claimable.Count == 0) throw ApiError.Bad("No mail to claim");
                foreach (var m in claimable) Claim(s, q.Player, m);
                return new JArray(claimable.Select(MailJson));
            });
            r.Post("/v1/mail/delete", q =>
            {
                var mail = OwnMail(s, q.Player, q.Int("mail_id"));
                if (!mail.claimed && mail.Items.Count > 0) throw ApiError.Bad("Claim this mail's items before deleting it");
                s.Mails.Remove(mail.id);
                return true;
            });
            r.Post("/v1/mail/delete-claimed", q =>
            {
                var gone = MailsOf(s, q.Player).Where(m => m.claimed || m.Items.Count == 0 && m.seen).ToList();
                foreach (var m in gone) s.Mails.Remove(m.id);
                return gone.Count;
            });
        }

        private static JObject Section(int id, string name, string template, string layout, bool listed) => new JObject
        {
            ["id"] = id, ["name"] = name, ["category"] = "Normal", ["order"] = id, ["layoutCode"] = layout, ["templateCode"] = template, ["listInShop"] = listed,
        };

        private static readonly string[] ItemLayouts = { "", "gold", "special", "pack", "energy", "offer" };

        private static string ProductCode(ShopBundle b) => b.useGameItem ? "" : "com.petopia." + b.id;

        private static ShopBundle Bundle(ServerState s, string id)
            => id != null && s.Shop.TryGetValue(id, out var b) ? b : throw ApiError.NotFound("Pack not found");

        private static void CheckLimit(ServerState s, Player p, ShopBundle b)
        {
            if (b.limit > 0 && Bought(s, p, b) >= b.limit) throw ApiError.Bad("This pack is sold out");
        }

        // Bought in the pack's limit period (this day, this week from Monday, or all time); the period's end in seconds from now.
        private static string Period(ShopBundle b) => b.limitType == "daily" ? ServerState.Today : b.limitType == "weekly" ? WeekStart.ToString() : null;
        private static long WeekStart => ServerState.TodayStart - ((int)DateTime.UtcNow.DayOfWeek + 6) % 7 * 86400L;
        private static int Bought(ServerState s, Player p, ShopBundle b)
            => Period(b) != null ? p.Count($"shop:{b.id}:{Period(b)}") : s.Purchases.TryGetValue((p.id, b.id), out var n) ? n : 0;
        private static long RefreshIn(ShopBundle b)
            => b.limitType == "daily" ? ServerState.TodayStart + 86400 - ServerState.Now : b.limitType == "weekly" ? WeekStart + 7 * 86400 - ServerState.Now : 0;

        private static JObject Deliver(ServerState s, Player p, ShopBundle b, string source)
        {
            var given = b.Items.Select(i => s.Give(p, i.item, i.amount, i.rarity)).ToList();
            s.Purchases[(p.id, b.id)] = (s.Purchases.TryGetValue((p.id, b.id), out var n) ? n : 0) + 1;
            if (Period(b) != null) p.AddCount($"shop:{b.id}:{Period(b)}");
            return new JObject
            {
                ["id"] = s.NewId(), ["processed"] = true, ["bundle_id"] = b.id, ["source"] = source, ["transaction_id"] = Guid.NewGuid().ToString("N"), ["user_id"] = p.id,
                ["items"] = new JArray(given.Select(g => new JObject { ["amount"] = g.amount, ["item_id"] = g.id.ToString() })),
                ["game_transaction_id"] = Guid.NewGuid().ToString("N"), ["bundle_data"] = BundleJson(s, p, b),
            };
        }

        private static JObject BundleJson(ServerState s, Player p, ShopBundle b)
        {
            int bought = Bought(s, p, b);
            List<(int item, int amount, int rarity)> items = b.Items.Where(i => !Items.IsHero(i.item) && !Items.IsEquipment(i.item)).ToList(), equips = b.Items.Where(i => Items.IsEquipment(i.item)).ToList();
            return new JObject
            {
                ["id"] = b.id, ["pack"] = b.pack, ["name"] = b.name, ["sectionId"] = int.Parse(b.sectionId),
                ["heroIds"] = new JArray(b.Items.Where(i => Items.IsHero(i.item)).Select(i => i.item.ToString())),
                ["itemIds"] = new JArray(items.Select(i => i.item.ToString())), ["itemAmount"] = new JArray(items.Select(i => i.amount)), ["itemAmountDisplay"] = new JArray(items.Select(i => i.amount)),
                ["equipmentIds"] = new JArray(equips.Select(i => i.item.ToString())), ["equipmentsAmount"] = new JArray(equips.Select(i => i.amount)), ["equipmentRarity"] = new JArray(equips.Select(i => i.rarity)),
                ["price"] = b.useGameItem ? b.price : b.storePrice, ["playStoreProductCode"] = ProductCode(b), ["appStoreProductCode"] = ProductCode(b),
                ["hasSaleOffPrice"] = false, ["saleOffPrice"] = 0, ["useGameItem"] = b.useGameItem && !ServerState.IsAdPack(b), ["itemTypePrice"] = b.itemTypePrice,
                ["useAd"] = ServerState.IsAdPack(b), ["adItemName"] = ServerState.IsAdPack(b) ? b.id : "",
                ["limit"] = b.limit, ["limitType"] = b.limit > 0 ? b.limitType ?? "all_time" : "", ["iconPath"] = "Icons/Items/" + b.Items[0].item, ["vfxBackPath"] = "", ["vfxFrontPath"] = "", ["timeEnd"] = 0,
                ["bonusItem"] = new JArray(), ["bonusItemAmount"] = new JArray(), ["itemLayout"] = ItemLayouts[int.Parse(b.sectionId)],
                ["today"] = new JObject { ["purchased_count"] = bought }, ["all_time"] = new JObject { ["purchased_count"] = bought },
                ["refresh_at"] = RefreshIn(b), ["sold_out"] = b.limit > 0 && bought >= b.limit,
            };
        }

        private static IEnumerable<Mail> MailsOf(ServerState s, Player p) => s.Mails.Values.Where(m => m.owner == p.id).OrderByDescending(m => m.created_time).ThenByDescending(m => m.id);

        private static Mail OwnMail(ServerState s, Player p, int id)
            => s.Mails.TryGetValue(id, out var m) && m.owner == p.id ? m : throw ApiError.NotFound("Mail not found");

        private static void Claim(ServerState s, Player p, Mail mail)
        {
            if (mail.Items.Count == 0) throw ApiError.Bad("This mail has nothing to claim");
            if (mail.claimed) throw ApiError.Bad("This mail is already claimed");
            foreach (var i in mail.Items) s.Give(p, i.item, i.quantity, i.rarity);
            mail.claimed = mail.seen = true;
        }

        private static JArray ItemsJson(Mail m) => new JArray(m.Items.Select(i => new JObject { ["item_id"] = i.item.ToString(), ["quantity"] = i.quantity, ["rarity"] = i.rarity }));

        private static JObject MailJson(Mail m) => new JObject
        {
            ["id"] = m.id, ["claimed"] = m.claimed, ["seen"] = m.seen, ["created_time"] = m.created_time,
            ["extra_data"] = new JObject { ["title"] = m.title, ["from"] = "Petopia", ["items"] = ItemsJson(m), ["trophy"] = 0 },
        };
    }
}
