/*
 * Editor asset for heart drops: per-call drop chance, maximum drops, and heal percentage.
 */
using System;
using UnityEngine;

namespace CombatSystem.Core
{
    [CreateAssetMenu(fileName = "HeartDropableData", menuName = "ScriptableContent/LootSystem/HeartDropableData", order = 0)]
    public class HeartDropableData : ScriptableObject, IHeartDropableData
    {
        [field: SerializeField] public int ID { get; set; }
        [field: SerializeField] public int DungeonId { get; set; }
        /// <summary>
        /// The 0 to 1 range matches Unity's Random.value, so 1 always passes the drop check.
        /// </summary>
        [field: Range(0, 1)]
        [field: SerializeField] public float DropPercent { get; set; }
        [field: SerializeField] public int LimitAmount { get; set; }
        [field: SerializeField] public int PercentHeal { get; set; }
    }
}
