/*
 * Asset container for equipment level-up rows, created from the
 * ScriptableContent/EquipLevelUpDataCollection menu entry, together with the serializable row type
 * it lists.
 */
using CombatSystem.Content.ModuleContent;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CombatSystem.Core
{
    [CreateAssetMenu(fileName = "EquipLevelUpDataCollection", menuName = "ScriptableContent/EquipLevelUpDataCollection")]
    public class EquipLevelUpCollectionData : ScriptableObject
    {
        [field:SerializeField] public List<EquipLevelUpData> EquipLevelUpDatas { get; set; }
    }

    /// <summary>
    /// Each row links an upgrade target and a level to cost, stat and detach lists stored as
    /// strings. EquipLevelUp sends level through its success event and parses the detach id and
    /// count pair into item counts.
    /// </summary>
    [Serializable]
    public class EquipLevelUpData : IEquipLevelUpData
    {
        #region IEquipLevelUp
        [field: SerializeField] public int ID { get; set; }
        [field: SerializeField] public int objUpgradeId { get; set; }
        [field: SerializeField] public int level { get; set; }
        [field: SerializeField] public string ItemIDs { get; set; }
        [field: SerializeField] public string ItemCounts { get; set; }
        [field: SerializeField] public string StatIDs { get; set; }
        [field: SerializeField] public string StatValues { get; set; }
        [field: SerializeField] public string ItemDetachIDs { get; set; }
        [field: SerializeField] public string ItemDetachCounts { get; set; }
        #endregion
    }
}
