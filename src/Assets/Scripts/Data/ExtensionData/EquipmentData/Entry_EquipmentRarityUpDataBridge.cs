/*
 * Serializable rarity-upgrade row implementing IEquipRarityUpData. It ties an upgrade target and a
 * rarity to cost, stat and detach lists kept as strings, plus a float base value bonus.
 * EquipRarityUp parses the detach id and count strings into item counts through
 * GameDataHelper.GetConsumeUpgade.
 */
using UnityEngine;

namespace CombatSystem.Core
{
    [System.Serializable]
    public class EquipRarityUpData : IEquipRarityUpData
    {
        #region IEquipRarityUp
        [field: SerializeField] public int ID { get; set; }
        [field: SerializeField] public int ObjUpgradeId { get; set; }
        [field: SerializeField] public int RarityID { get; set; }
        [field: SerializeField] public string ItemIDs { get; set; }
        [field: SerializeField] public string ItemCounts { get; set; }
        [field: SerializeField] public string StatIDs { get; set; }
        [field: SerializeField] public string StatValues { get; set; }
        [field: SerializeField] public string ItemDetachIDs { get; set; }
        [field: SerializeField] public string ItemDetachCounts { get; set; }
        [field: SerializeField] public float BaseValueBonus { get; set; }
        #endregion
    }

}
