// Stand-in for the game server's copy of the game's content tables: it reads the same assets the game reads
// (Resources/Scriptable/GameConfig: what a chest holds, what an upgrade costs, how far a rarity levels).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class GameData
    {
        private static readonly Lazy<string> Folder = new Lazy<string>(() =>
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var path = Path.Combine(dir.FullName, "Resources", "Scriptable", "GameConfig");
                    if (Directory.Exists(path)) return path;
                }
            return null;
        });

        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, List<JObject>> Tables =
            new System.Collections.Concurrent.ConcurrentDictionary<string, List<JObject>>();

        // The rows of a table folder, read once: each asset is one row, or a collection holding its rows in an array.
        private static List<JObject> Rows(string table) => Tables.GetOrAdd(table, Read);

        private static List<JObject> Read(string table)
        {
            var list = new List<JObject>();
            var dir = Folder.Value == null ? null : Path.Combine(Folder.Value, table);
            if (dir == null || !Directory.Exists(dir)) return list;
            foreach (var file in Directory.GetFiles(dir, "*.json").OrderBy(f => f, StringComparer.Ordinal))
            {
                var asset = JObject.Parse(File.ReadAllText(file));
                var rows = asset.Properties().Select(p => p.Value).OfType<JArray>().FirstOrDefault(a => a.First is JObject);
                if (rows == null) list.Add(asset);
                else list.AddRange(rows.OfType<JObject>());
            }
            return list;
        }

        // A field as the assets write it: a property's backing field or a plain field.
        private static JToken Get(JObject row, string name) => row[$"<{name}>k__BackingField"] ?? row[name];
        private static int Int(JObject row, string name) => (int?)Get(row, name) ?? 0;
        private static int[] Ints(JToken list) => ((string)list ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();

        // The items a row asks for (ItemIDs with ItemCounts).
        private static List<(int item, int count)> Cost(JObject row)
            => row == null ? null : Ints(Get(row, "ItemIDs")).Zip(Ints(Get(row, "ItemCounts")), (i, c) => (i, c)).ToList();

        // What raising a hero to this level costs (LevelUpData); null when its table has no such level.
        public static List<(int item, int count)> HeroLevelUp(int hero, int level)
            => Cost(Rows("LevelUpData").FirstOrDefault(r => Int(r, "objUpgradeId") == hero && Int(r, "level") == level));

        // What raising a hero to this rarity costs (RarityUpData); null when there is no such rarity for it.
        public static List<(int item, int count)> HeroRarityUp(int hero, int rarity)
            => Cost(Rows("RarityUpData").FirstOrDefault(r => Int(r, "ObjUpgradeId") == hero && Int(r, "RarityID") == rarity));

        // What raising a piece of equipment to this level costs (EquipLevelUpData).
        public static List<(int item, int count)> EquipLevelUp(int equip, int level)
            => Cost(Rows("EquipLevelUpData").FirstOrDefault(r => Int(r, "objUpgradeId") == equip && Int(r, "level") == level));

        // What extracting a piece gives back: what its level and its rarity give when detached (EquipLevelUpData, EquipRarityUpData).
        public static List<(int item, int count)> EquipDetach(int equip, int level, int rarity)
        {
            var rows = new[]
            {
                Rows("EquipLevelUpData").FirstOrDefault(r => Int(r, "objUpgradeId") == equip && Int(r, "level") == level),
                Rows("EquipRarityUpData").FirstOrDefault(r => Int(r, "ObjUpgradeId") == equip && Int(r, "RarityID") == rarity),
            };
            return rows.Where(r => r != null).SelectMany(r => Ints(Get(r, "ItemDetachIDs")).Zip(Ints(Get(r, "ItemDetachCounts")), (i, c) => (i, c)))
                .GroupBy(x => x.i).Select(g => (g.Key, g.Sum(x => x.c))).Where(x => x.Item2 > 0).ToList();
        }

        // The highest level a rarity allows (RarityData), 0 for an unknown rarity.
        public static int MaxLevel(int rarity) => Rows("RarityData").Where(r => Int(r, "ID") == rarity).Select(r => Int(r, "MaxLevelUnlock")).FirstOrDefault();

        // What a box holds, as the game's item pack lists it (the game item's pack, ItemPackData): each listed id at each
        // listed rarity, in the first listed amount. Null for an item that is no box.
        public static List<(int id, int amount, int rarity)> BoxContents(int box)
        {
            var item = Rows("GameItemConfigs").FirstOrDefault(r => Int(r, "ID") == box);
            var pack = item == null ? null : Rows("ItemPackData").FirstOrDefault(r => Int(r, "ID") == Int(item, "IdPackageItem"));
            if (pack == null) return null;
            var contents = new List<(int, int, int)>();
            foreach (var part in new[] { "GameItemDetail", "EquipDetail" })
            {
                if (!(Get(pack, part) is JObject detail)) continue;
                var amounts = Ints(detail["ItemAmounts"]);
                foreach (var rarity in Ints(detail["ItemRarities"]))
                    foreach (var id in Ints(detail["ItemIDs"]))
                        contents.Add((id, amounts.FirstOrDefault(), rarity));
            }
            return contents;
        }
    }
}
