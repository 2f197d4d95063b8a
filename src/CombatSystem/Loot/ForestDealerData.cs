/*
 * Editor asset listing the weighted dealer items that ForestDealder picks from.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CombatSystem.Core
{
    [CreateAssetMenu(fileName = "ForestDealerData", menuName = "ScriptableContent/LootSystem/ForestDealerData", order = 0)]
    public class ForestDealerData : ScriptableObject, IForestDealderData
    {
        [field: SerializeField] public int ID { get; set; }
        [field: SerializeField] public List<DealerItem> DealerItems { get; set; }
    }
}
