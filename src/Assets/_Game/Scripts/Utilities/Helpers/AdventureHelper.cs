/*
 * Works out how many adventure attempts are left and totals resource costs, then takes those costs
 * from the inventory. RemoveAdventureResource merges costs through GetNeededItem, checks the
 * inventory holds all of them, removes each one, and posts an inventory-update event only on
 * success.
 */
using System.Collections.Generic;
using LevelEditor.Core;
using UnityEngine;

namespace Helper
{
    public static class AdventureHelper
    {
        public static int CalculateCurrentPlayCount(IAdventureConfig config, IDungeonProgress record)
        {
            var recordPlayCount = 0;
            if (record != null)
                recordPlayCount = record.RetryCount;

            // Paid plus free retries, minus the retries already recorded. For example, 3 + 1 - 2
            // gives 2. With no record, the full allowance is returned.
            return config.RetryCount + config.FreeRetryCount - recordPlayCount;
        }

        public static Dictionary<int, uint> GetNeededItem(int[] resources, uint[] resourceValues, uint multiple = 1)
        {
            Dictionary<int, uint> neededResources = new();
            // Duplicate ids are summed. For example, ids [5,5] with values [2,3] and multiple 2
            // give {5:10}.
            for (int i = 0; i < resources.Length; i++)
                if (neededResources.ContainsKey(resources[i]))
                    neededResources[resources[i]] += resourceValues[i] * multiple;
                else
                    neededResources.Add(resources[i], resourceValues[i] * multiple);

            return neededResources;
        }

        public static bool RemoveAdventureResource(int[] resources, uint[] resourceValues,
            UserInventoryManager userInventoryManager, uint multiple = 1)
        {
            Dictionary<int, uint> requestResources = GetNeededItem(resources, resourceValues, multiple);

            // A null manager yields false with nothing removed.
            if (userInventoryManager?.IsInventoryHasItems(requestResources) ?? false)
            {
                foreach (var resource in requestResources)
                    userInventoryManager.UserInventory.RemoveItem(resource.Key, resource.Value);
                APIEventManager.Dispatcher.PostEvent(EventID.UserInventoryItemUpdate, null);
                return true;
            }

            return false;
        }
    }
}
