/*
 * Asset holding one rarity-up entry, created from the ScriptableContent/RarityUpData menu.
 * RarityUp reads RarityID from it and reports that value on upgrade.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Data
{
    [CreateAssetMenu(fileName = "RarityUpData", menuName = "ScriptableContent/RarityUpData", order = 0)]
    public class RarityUpData : ScriptableObject, IRarityUpData
    {
        [field: SerializeField]
        public int ID { get; set; }
        [field: SerializeField]
        public int ObjUpgradeId { get; set; }

        [field: SerializeField]

        public int RarityID { get; set; }

        /// <summary>
        /// ItemIDs, ItemCounts, StatIDs and StatValues stay unparsed strings in this class.
        /// </summary>
        [field: SerializeField]

        public string ItemIDs { get; set; }

        [field: SerializeField]

        public string ItemCounts { get; set; }

        [field: SerializeField]

        public string StatIDs { get; set; }

        [field: SerializeField]

        public string StatValues { get; set; }
    }
}
