/*
 * An asset describing one floor of a dungeon: its theme, monster level, map ids, game script and
 * account experience.
 */
using LevelEditor.Core;
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    [CreateAssetMenu(fileName = "NewDungeonFloorConfig", menuName = "ScriptableContent/LevelEditor/DungeonFloorConfig", order = 0)]
    public class ScriptableDungeonFloorConfig : ScriptableObject, IDungeonFloorConfig
    {
        [field: SerializeField]
        public int ID { get; set; }
        
        [field: SerializeField]
        public int DungeonID { get; set; }

        /// <summary>
        /// This private text-area note is separate from the public Note property below; the two are
        /// stored and edited independently.
        /// </summary>
        [SerializeField]
        [TextArea(3, 5)]
        private string notes;
        
        [field: SerializeField]
        public string Note { get; set; }
        
        [field: SerializeField]
        public int ThemeID { get; set; }
        
        [field: SerializeField]
        public uint MonsterLevel { get; set; }
        
        /// <summary>
        /// A floor can list several map ids; nothing in this class chooses among them.
        /// </summary>
        [field: SerializeField]
        public int[] MapIDs { get; set; }
        
        [field: SerializeField]
        public string GameScript { get; set; }
        
        [field: SerializeField]
        public int AccountExp { get; set; }
    }
}
