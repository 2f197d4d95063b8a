/*
 * Turns delimited strings from game data into id lists, stat pairs and item costs, and posts
 * inventory update events after upgrades and detaches. Ids and values arrive as parallel
 * semicolon-separated lists matched by index, and ids without a matching value are dropped. Cost
 * ids are resolved through the shared content manager, and ids it cannot resolve are skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CombatSystem.Core;

namespace Helper
{
    public static class GameDataHelper
    {
        /// <summary>
        /// Read from the singleton on each access rather than stored.
        /// </summary>
        private static CombatSystem.Content.ContentManager content => CombatSystem.Content.ContentManager.Instance;
        public static List<int> GetIds(string keys)
        {
            List<int> ids = new List<int>();
            if (string.IsNullOrEmpty(keys))
            {
                return ids;
            }
            var intStrs = keys.Split(';');
            foreach (var item in intStrs)
            {
                // int.Parse throws on any blank or non-numeric entry, so "1;;2" or a trailing ';'
                // fails.
                ids.Add(int.Parse(item));
            }
            return ids;
        }
        public static List<string> GetStringIds(string keys)
        {
            List<string> ids = new List<string>();
            // Only outer whitespace is trimmed; "a--b" yields "a", "", "b".
            keys = keys?.Trim();
            if (string.IsNullOrEmpty(keys))
            {
                return ids;
            }
            var intStrs = keys.Split('-');
            foreach (var item in intStrs)
            {
                ids.Add(item);
            }
            return ids;
        }
        public static List<UpStatFLoat> GetStatByString(string statIdsStr, string statValueStr)
        {
            List<UpStatFLoat> stats = new List<UpStatFLoat>();
            if (string.IsNullOrEmpty(statIdsStr) || string.IsNullOrEmpty(statValueStr))
            {
                return stats;
            }
            var idSplit = statIdsStr.Split(';');
            var statValueSplit = statValueStr.Split(';');
            for (int i = 0; i < idSplit.Length; i++)
            {
                var id = idSplit[i];
                // Pairing by index: ids "1;2;3" with values "0.5;2" give two stats, and id 3 is
                // dropped.
                if (i < statValueSplit.Length)
                {
                    var statValue = statValueSplit[i];
                    // Invariant culture makes "0.5" parse the same under any locale.
                    stats.Add(new UpStatFLoat()
                    {
                        Id = int.Parse(id),
                        StatValue = float.Parse(statValue, System.Globalization.CultureInfo.InvariantCulture),
                    });
                }
            }
            return stats;
        }

        public static Dictionary<IGameItem, int> GetConsumeUpgade(string consumeStr, string valueStr)
        {
            Dictionary<IGameItem, int> cost = new Dictionary<IGameItem, int>();
            if (string.IsNullOrEmpty(consumeStr))
            {
                return cost;
            }
            var idSplit = consumeStr.Split(';');
            var statValueSplit = valueStr.Split(';');
            for (int i = 0; i < idSplit.Length; i++)
            {
                var id = idSplit[i];
                if (i < statValueSplit.Length)
                {
                    var gameItem = content.GetGameItem(int.Parse(id));
                    if(gameItem != null)
                    {
                        // Items are keys, so an id listed twice throws on the second Add.
                        cost.Add(gameItem, int.Parse(statValueSplit[i]));
                    }
                }
            }
            return cost;
        }

        public static void UpgradebleSuccess(IUpgradeable upgradeable)
        {
            // Posts the update with no payload, so listeners get no per-item detail.
            APIEventManager.Dispatcher.PostEvent(EventID.UserInventoryItemUpdate, null);
        }

        public static void DetachSuccess(Dictionary<IGameItem, int> detachItems)
        {
            var data = new InventoryUpdateEventData();
            foreach (var item in detachItems)
            {
                var count = (uint)item.Value;
                // Each detached item is reported as an Add of its count keyed by item ID; two
                // items sharing an ID throw here.
                data.data.Add(item.Key.ID, new InventoryUpdateData(count, InventoryUpdateData.UpdateType.Add));
            }
            APIEventManager.Dispatcher.PostEvent(EventID.UserInventoryItemUpdate, data);
        }

    }
}
