/*
 * Serializable record of drop settings, exposed through both the item-drop and level-drop
 * interfaces. The field-targeted SerializeField attribute makes Unity serialize each
 * auto-property's backing field, so values set in the Inspector persist.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using System;
using UnityEngine;

namespace CombatSystem.Core
{
    [System.Serializable]
    public class ItemDropableData : IItemDropableData, ILevelDropableData
    {
        [field: SerializeField]
        public int ID { get; set; }
        [field: SerializeField]
        public int DungeonId { get; set; }
        [field: SerializeField]
        public int DungeoFloor { get; set; }
        /// <summary>
        /// ItemIds, LimitAmounts and DropPercents stay raw strings; nothing in this class parses
        /// them.
        /// </summary>
        [field: SerializeField]
        public string ItemIds { get; set; }
        [field: SerializeField]
        public string LimitAmounts { get; set; }
        [field: SerializeField]
        public string DropPercents { get; set; }
        [field: SerializeField]
        public int MinLevelDrop { get; set; }
        [field: SerializeField]
        public int Min { get; set; }
        [field: SerializeField]
        public int Max { get; set; }
    }
}
