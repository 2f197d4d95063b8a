/*
 * Editor asset describing an item pack by ID, with separate detail records for its equipment and
 * its game items. ItemPack expands these records.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Core
{
    [CreateAssetMenu(fileName = "ItemPackData", menuName = "ScriptableContent/ItemPackData", order = 0)]
    public class ItemPackData : ScriptableObject, IItemPackData
    {
        [field: SerializeField] public int ID { get; set; }
        [field: SerializeField] public ItemPackDetail EquipDetail { get; set; }
        [field: SerializeField] public ItemPackDetail GameItemDetail { get; set; }
    }
}
