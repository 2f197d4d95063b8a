/*
 * An Inspector-editable asset describing a guild boss dungeon: listing and unlock data, play
 * costs, floor count, rewards, power-up and experience settings, buff pools, ad item name, and the
 * ids of its revive and buff reroll payment configs. Linked configs are referenced only by integer
 * id. Array data sits in public serialized arrays so the Inspector can edit it, and reaches
 * interface callers through IEnumerable properties.
 */
using System.Collections.Generic;
using System.Linq;
using LevelEditor.Core;
using LevelEditor.Content.CSV;
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    /// <summary>
    /// CreateAssetMenu lets designers create instances from the Assets menu under the given path.
    /// </summary>
    [CreateAssetMenu(fileName = "NewGuildBossDungeonConfig", menuName = "ScriptableContent/LevelEditor/BossGuildDungeonConfig", order = 0)]
    public class GuildBossDungeonConfig : ScriptableObject, IBossGuildDungeonConfig
    {
        [field: SerializeField]
        public int ID { get; set; }
        
        [field: SerializeField]
        public string IconPath { get; set; }
        
        [field: SerializeField]
        public string Name { get; set; }
        
        [field: SerializeField]
        public string Description { get; set; }
        
        [field: SerializeField]
        public bool IsListingOnUI { get; set; }
        
        [field: SerializeField]
        public int UnlockConditionID { get; set; }
        
        [field: SerializeField]
        public int PlayCostItem { get; set; }
        
        [field: SerializeField]
        public int PlayCostItemAmount { get; set; }
        
        [field: SerializeField]
        public int EnergyPlayCost { get; set; }
        
        [field: SerializeField]
        public int FloorNum { get; set; }
        
        [field: SerializeField]
        public int DungeonID { get; set; }

        [field: SerializeField]
        public int[] rewardIDs;

        /// <summary>
        /// The getter returns the stored array itself. The setter copies the incoming sequence with
        /// ToArray, so later changes to the source do not reach the asset, and a null value makes
        /// ToArray throw.
        /// </summary>
        public IEnumerable<int> RewardIDs
        {
            get => rewardIDs;
            set => rewardIDs = value.ToArray();
        }
        
        [field: SerializeField]
        public int PowerUp { get; set; }
        
        [field: SerializeField]
        public int PowerUpMaxFloor { get; set; }
        
        [field: SerializeField]
        public float ExperiencePerPower { get; set; }
        
        [field: SerializeField]
        public float ExperienceGain { get; set; }
        
        [field: SerializeField]
        public ExperienceGainType ExperienceGainType { get; set; }

        /// <summary>
        /// Shown in the Inspector as a text box of three to five lines, but no property exposes it,
        /// so it serves only as a note for editors.
        /// </summary>
        [SerializeField]
        [TextArea(3, 5)]
        private string notes;

        /// <summary>
        /// BuffIDs and BuffIDsPlus follow the same pattern as RewardIDs: the value is copied on set
        /// and the stored array is returned on get.
        /// </summary>
        [SerializeField]
        public int[] buffIDs;
        public IEnumerable<int> BuffIDs
        {
            get => buffIDs;
            set => buffIDs = value.ToArray();
        }
        
        [SerializeField]
        public int[] buffIDsPlus;
        public IEnumerable<int> BuffIDsPlus
        {
            get => buffIDsPlus;
            set => buffIDsPlus = value.ToArray();
        }
        
        [field: SerializeField]
        public int DungeonReviveConfigID { get; set; }
        
        [field: SerializeField]
        public int BuffRerollPaymentConfigID { get; set; }
        
        [field: SerializeField]
        public int FirstBuffCount { get; set; }
        
        [field: SerializeField]
        public string AdItemName { get; set; }
    }
}
