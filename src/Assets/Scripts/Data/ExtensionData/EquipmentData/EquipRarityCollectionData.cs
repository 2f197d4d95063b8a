/*
 * ScriptableObject holding a serialized list of EquipRarityUpData rows; it declares no
 * CreateAssetMenu entry.
 */
using CombatSystem.Content;
using CombatSystem.Content.ModuleContent;
using System.Collections.Generic;
using UnityEngine;

namespace CombatSystem.Core
{
    public class EquipRarityCollectionData : ScriptableObject
    {
        [field: SerializeField] public List<EquipRarityUpData> EquipRarityUpDatas { get; set; }
    }


}
