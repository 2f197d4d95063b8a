/*
 * An Inspector-editable asset for one adventure: its dungeon, name, description and banner, first
 * buff count, reset type, retry limits, UI layout and gameplay scene, feature lock id and buff
 * reroll payment config id. Everything is plain data read through IAdventureConfig.
 */
using LevelEditor.Core;
using CombatSystem.Core;
using LevelEditor.Content.CSV;
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    [CreateAssetMenu(fileName = "NewAdventureConfig", menuName = "ScriptableContent/LevelEditor/AdventureConfig", order = 0)]
    public class ScriptableAdventureConfig : ScriptableObject, IAdventureConfig
    {
        [field: SerializeField]
        public int ID { get; set; }

        [field: SerializeField]
        public int DungeonID { get; set; }

        [field: SerializeField]
        public string Name { get; set; }
        
        /// <summary>
        /// Backed by an explicit private field so TextArea can show it in the Inspector as a box of
        /// three to fifteen lines.
        /// </summary>
        [TextArea(3, 15), SerializeField]
        private string description;
        public string Description { get => description; set => description = value; }
        
        [field: SerializeField]
        public string BannerImagePath { get; set; }
        
        [field: SerializeField]
        public int FirstBuffs { get; set; }
        
        [field: SerializeField]
        public AdventureResetType ResetType { get; set; }
        
        [field: SerializeField]
        public bool Active { get; set; }
        
        /// <summary>
        /// RetryCount and FreeRetryCount are stored separately; nothing here relates one to the
        /// other.
        /// </summary>
        [field: SerializeField]
        public int RetryCount { get; set; }
        
        [field: SerializeField]
        public int FreeRetryCount { get; set; }
        
        [field: SerializeField]
        public UINameType DetailLayoutType { get; set; }
        
        [field: SerializeField]
        public SceneNameType GamePlayScene { get; set; }
        
        [field: SerializeField]
        public int FeatureLockID { get; set; }
        
        /// <summary>
        /// NextReset and NextResetType are both held as long values, and this class does not
        /// convert them.
        /// </summary>
        [field: SerializeField]
        public long NextReset { get; set; }
        
        [field: SerializeField]
        public long NextResetType { get; set; }
        
        [field: SerializeField]
        public int BuffRerollPaymentConfigID { get; set; }

    }
}
