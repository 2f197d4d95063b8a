using LevelEditor.Core;
using LevelEditor.Content.CSV;
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    /// <summary>
    /// Extra adventure settings keyed by AdventureID and FloorIndex. PlayResources and
    /// PlayResourceValues are matched by index, and their lengths are not checked here.
    /// </summary>
    [CreateAssetMenu(fileName = "NewAdventureMode1AdditionalConfig", menuName = "ScriptableContent/LevelEditor/AdventureMode1AdditionalConfig", order = 0)]
    public class ScriptableAdventureMode1AdditionalConfig : ScriptableObject, IAdventureMode1AdditionalConfig
    {
        [field: SerializeField]
        public int AdventureID { get; set; }
        
        /// <summary>
        /// Uniqueness of the AdventureID and FloorIndex pair across assets is not enforced here.
        /// </summary>
        [field: SerializeField]
        public int FloorIndex { get; set; }
        
        /// <summary>
        /// Number of selectable first run buff 
        /// </summary>
        [field: SerializeField]
        public int FirstBuffCount { get; set; }
        
        /// <summary>
        /// First run buff pool 
        /// </summary>
        [field: SerializeField]
        public int[] FirstBuffPool { get; set; }
        
        /// <summary>
        ///Play Curency type 
        /// </summary>
        [field: SerializeField]
        public int[] PlayResources { get; set; }
        
        /// <summary>
        ///Play Curency type value 
        /// </summary>
        [field: SerializeField]
        public uint[] PlayResourceValues { get; set; }

    }
}
