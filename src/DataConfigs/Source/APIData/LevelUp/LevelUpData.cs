/*
 * Serializable data for one upgrade level of an upgradeable object. It holds an id, the object's
 * upgrade id and level, and its item and stat data kept as strings.
 */
using CombatSystem.Core;
using System;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    // Represents Level up Upgradeable Object
    [Serializable]
    public class LevelUpData : ILevelUpData
    {
        [field: SerializeField]
        public int ID { get; set; }

        [field: SerializeField]
        public int objUpgradeId { get; set; }

        [field: SerializeField]
        public int level { get; set; }
        
        /// <summary>
        /// The item and stat fields are plain strings, not parsed here.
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
