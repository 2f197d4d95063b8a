/*
 * Equipment rarity-upgrade step built on Upgradeable. Construction runs InitData and then
 * SetupData, which adds a map from detach items to counts parsed from the row's detach strings.
 */
using CombatSystem.Content.ModuleContent;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace CombatSystem.Core
{
    public class EquipRarityUp : Upgradeable, IEquipRarityUp
    {
        public IEquipRarityUpData EquipRarityData => Data as IEquipRarityUpData;
        public Dictionary<IGameItem, int> detachItemDic { get; set; }
        public EquipRarityUp(IEquipRarityUpData data)
        {
            InitData(data);
            SetupData();
          
        }
        /// <summary>
        /// Unlike EquipLevelUp, this passes the row's ObjUpgradeId, not a level, to
        /// OnUpgradeSuccess.
        /// </summary>
        public override void Upgrade()
        {
            OnUpgradeSuccess?.Invoke(this.EquipRarityData.ObjUpgradeId);
        }
        public override void SetupData()
        {
            base.SetupData();
            detachItemDic = Helper.GameDataHelper.GetConsumeUpgade(EquipRarityData.ItemDetachIDs, EquipRarityData.ItemDetachCounts);
        }
    }

}
