/*
 * An asset listing a dungeon's rewards in two sets, first rewards and retry rewards, each split
 * into item ids, item values, equipment ids and equipment values, plus a mode level and a rank id.
 * Code can only read it: the scalar values have private setters and each array is private behind
 * an IEnumerable, so all the data comes from the serialized asset.
 */
using LevelEditor.Core;
using LevelEditor.Content.CSV;
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    [CreateAssetMenu(fileName = "NewDungeonRewardConfig", menuName = "ScriptableContent/LevelEditor/DungeonRewardConfig", order = 0)]
    public class ScriptableDungeonRewardConfig : ScriptableObject, IDungeonRewardConfig
    {
        [field: SerializeField]
        public int ID { get; private set; }
        
        [field: SerializeField]
        public int DungeonID { get; private set; }

        /// <summary>
        /// Each private array is serialized for the Inspector, and its expression-bodied property
        /// returns that same array each time rather than a copy.
        /// </summary>
        [SerializeField]
        private int[] firstRewards;
        public System.Collections.Generic.IEnumerable<int> FirstRewards => firstRewards;
        
        [SerializeField]
        private int[] firstRewardValues;   
        public System.Collections.Generic.IEnumerable<int> FirstRewardValues => firstRewardValues;
        
        [SerializeField]
        private int[] firstRewardEquipments;
        public System.Collections.Generic.IEnumerable<int> FirstRewardEquipments => firstRewardEquipments;
        
        [SerializeField]
        private int[] firstRewardEquipmentValues;    
        public System.Collections.Generic.IEnumerable<int> FirstRewardEquipmentValues => firstRewardEquipmentValues;
        
        /// <summary>
        /// The four retry arrays mirror the four first-reward arrays field for field.
        /// </summary>
        [SerializeField]
        private int[] retryRewards;
        public System.Collections.Generic.IEnumerable<int> RetryRewards => retryRewards;
        
        [SerializeField]
        private int[] retryRewardValues;   
        public System.Collections.Generic.IEnumerable<int> RetryRewardValues => retryRewardValues;
        
        [SerializeField]
        private int[] retryRewardEquipments;
        public System.Collections.Generic.IEnumerable<int> RetryRewardEquipments => retryRewardEquipments;
        
        [SerializeField]
        private int[] retryRewardEquipmentValues;    
        public System.Collections.Generic.IEnumerable<int> RetryRewardEquipmentValues => retryRewardEquipmentValues;
        
        [field: SerializeField]
        public int ModeLevel { get; private set; }
        
        [field: SerializeField]
        public int RankID { get; private set; }
    }
}
