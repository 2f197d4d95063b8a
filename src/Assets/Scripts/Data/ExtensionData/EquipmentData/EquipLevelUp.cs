/*
 * Equipment level-up step built on Upgradeable. The constructor hands the data to InitData and
 * then runs SetupData, which also builds a map from detach items to counts parsed from the data's
 * detach strings. Upgrade reports the data's level to OnUpgradeSuccess subscribers.
 */
using CombatSystem.Content.ModuleContent;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace CombatSystem.Core
{
    public class EquipLevelUp : Upgradeable, IEquipLevelUp
    {
        public IEquipLevelUpData EquipLevelUpData => Data as IEquipLevelUpData;
        public Dictionary<IGameItem, int> detachItemDic { get; set; }
        public EquipLevelUp(IEquipLevelUpData data)
        {
            InitData(data);
            SetupData();
        }
        public override void Upgrade()
        {
            OnUpgradeSuccess?.Invoke(EquipLevelUpData.level);
        }
        public override void SetupData()
        {
            base.SetupData();
            detachItemDic = Helper.GameDataHelper.GetConsumeUpgade(EquipLevelUpData.ItemDetachIDs, EquipLevelUpData.ItemDetachCounts);
        }
    }

}
