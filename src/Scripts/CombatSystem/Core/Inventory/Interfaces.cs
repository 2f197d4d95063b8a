/*
 * Per-tick update contract plus the upgrade system's contracts. An upgradeable object wraps
 * IUpgradeableData, whose string fields hold item IDs, item counts, stat IDs and stat values. It
 * exposes them as an item-to-amount dictionary and a stat list, and Upgrade reports success
 * through an int callback.
 */
using System;
using System.Collections.Generic;

namespace  CombatSystem.Core
{
    public interface IUpdate
    {
        /// <summary>
        /// deltaTime is the elapsed time the caller passes in on each tick.
        /// </summary>
        void OnUpdate(float deltaTime);
    }
    public interface IUpgradeable :IDataWrapper<IUpgradeableData> {
        Dictionary<IGameItem, int> upgradeItemDic { get; }
        List<UpStatFLoat> upgradeStats { get; set; }

        void Upgrade ();

        void SetupData ();
        int GetAmount(IGameItem item);
        Action<int> OnUpgradeSuccess { get;set; }
        /// <summary>
        /// Lets callers check whether an item takes part in the upgrade before calling GetAmount
        /// for it.
        /// </summary>
        bool IsContainItem (IGameItem gameItem);
        
    }
    public interface IUpgradeableData : IData {
        string ItemIDs { get; set; }
        string ItemCounts { get; set; }
        string StatIDs { get; set; }
        string StatValues { get; set; }
    }
}
