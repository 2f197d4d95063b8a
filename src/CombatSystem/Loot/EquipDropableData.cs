/*
 * Serializable equipment-drop record stored inside EquipDropableCollectionData. It is keyed by ID
 * and dungeon, and its ID, limit, rarity and percent lists are kept as strings.
 */
using UnityEngine;
namespace CombatSystem.Core
{
    [System.Serializable]
    public class EquipDropableData : IEquipDropableData
    {
        [field: SerializeField]
        public int ID { get; set; }

        [field: SerializeField]
        public int DungeonId { get; set; }

        [field: SerializeField]
        public string ItemIds { get; set; }

        [field: SerializeField]
        public string LimitAmounts { get; set; }

        [field: SerializeField]
        public string Rarities { get; set; }

        [field: SerializeField]
        public string PercentRarities { get; set; }

        [field: SerializeField]
        public string DropPercents { get; set; }

        /// <summary>
        /// Plain level and first-clear settings. EquipDropableServer ignores this record, because
        /// its InitData stores nothing.
        /// </summary>
        [field: SerializeField]
        public int MinLevelDrop { get; set; }

        [field: SerializeField]
        public bool IsFirstTimeArchive { get; set; }

        [field: SerializeField]
        public int LevelFirstTimeArchive { get; set; }
    }
}
