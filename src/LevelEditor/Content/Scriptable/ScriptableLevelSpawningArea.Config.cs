/*
 * An asset for one spawning area inside a spawning group, holding a spawn count, monster ids and
 * NPC types.
 */
using LevelEditor.Core;
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    [CreateAssetMenu(fileName = "NewLevelSpawningAreaConfig", menuName = "ScriptableContent/LevelEditor/LevelSpawningAreaConfig", order = 0)]
    public class ScriptableLevelSpawningAreaConfig : ScriptableObject, ILevelSpawningAreaConfig
    {
        [field: SerializeField]
        public int SpawningGroupID { get; set; }
        
        [field: SerializeField]
        public int SpawningAreaID { get; set; }
        
        [field: SerializeField]
        public string Note { get; set; }
        
        /// <summary>
        /// SpawningNum is stored apart from the two id arrays; this class does not tie the count to
        /// their lengths.
        /// </summary>
        [field: SerializeField]
        public int SpawningNum { get; set; }
        
        [field: SerializeField]
        public int[] MonsterIDs { get; set; }
        
        [field: SerializeField]
        public int[] NpcTypes { get; set; }
    }
}
