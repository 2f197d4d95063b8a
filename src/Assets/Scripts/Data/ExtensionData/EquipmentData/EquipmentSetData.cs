/*
 * ScriptableObject list of equipment set rows and the serializable row type. In each row, Stats
 * names the stats, and Set2Value, Set4Value and Set6Value hold per-tier values that EquipmentSet
 * pairs with Stats through GameDataHelper.GetStatByString.
 */
using CombatSystem.Content;
using UnityEngine;
using System.Collections.Generic;
using CombatSystem.Content.ModuleContent;
using System;
using Helper;

namespace CombatSystem.Core
{
    public class EquipmentSetDataCollection : ScriptableObject
    {
        [field: SerializeField] public List<EquipmentSetData> EquipmentSetDatas { get; set; }
    }


    [Serializable]
    public class EquipmentSetData : IEquipmentSetData
    {
        #region IEquipmentSetData
        [field: SerializeField] public int CollectionID { get; set; }
        [field: SerializeField] public int ID { get; set; }
        [field: SerializeField] public string Name { get; set; }
        [field: SerializeField] public string Stats { get; set; }
        [field: SerializeField] public string Set2Value { get; set; }
        [field: SerializeField] public string Set4Value { get; set; }
        [field: SerializeField] public string Set6Value { get; set; }
        #endregion
    }
}
