/*
 * Base class for upgrade entries. InitData stores the record, and SetupData parses its stat and
 * item-cost fields into upgradeStats and upgradeItemDic. Subclasses implement Upgrade, and cost
 * queries read the parsed dictionary.
 */
using System.Collections.Generic;
using CombatSystem.Content;
using Helper;
using UnityEngine;

namespace CombatSystem.Core
{
    public abstract class Upgradeable : IUpgradeable
    {
        /// <summary>
        /// Maps each item needed for the upgrade to its required count. It stays null until
        /// SetupData runs, so GetAmount and IsContainItem need SetupData first.
        /// </summary>
        public Dictionary<IGameItem, int> upgradeItemDic { get; set; }
        public List<UpStatFLoat> upgradeStats { get; set; }
        public System.Action<int> OnUpgradeSuccess { get; set; }

        public virtual void SetupData()
        {
            // Parses the paired stat IDs and values, and the paired item IDs and counts, through
            // GameDataHelper.
            upgradeStats = GameDataHelper.GetStatByString(Data.StatIDs, Data.StatValues);
            upgradeItemDic = GameDataHelper.GetConsumeUpgade(Data.ItemIDs,
                Data.ItemCounts
            );
        }

        public int GetAmount(IGameItem item)
        {
            // Items not in the cost table need 0 of that item.
            if (upgradeItemDic.ContainsKey(item))
            {
                return upgradeItemDic[item];
            }
            return 0;

        }

        public bool IsContainItem(IGameItem item)
        {
            return upgradeItemDic.ContainsKey(item);
        }

        public void InitData(IUpgradeableData data)
        {
            Data = data;
        }

        public virtual IUpgradeableData Data { get; set; }
        public abstract void Upgrade();
    }
}
