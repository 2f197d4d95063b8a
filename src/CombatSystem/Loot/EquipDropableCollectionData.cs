/*
 * Asset that groups EquipDropableData records into one serialized list.
 */
using System.Collections.Generic;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Core
{
    public class EquipDropableCollectionData : ScriptableObject
    {
        [field: SerializeField] public List<EquipDropableData> EquipDropableDatas { get; set; }
    }
}
