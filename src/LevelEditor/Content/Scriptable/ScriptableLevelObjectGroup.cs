/*
 * An asset naming a group of level objects by GroupID, with a free-text note and the ids of its
 * member objects.
 */
using LevelEditor.Core;
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    [CreateAssetMenu(fileName = "NewLevelObjectGroup", menuName = "ScriptableContent/LevelEditor/LevelObjectGroup", order = 0)]
    public class ScriptableLevelObjectGroup : ScriptableObject, ILevelObjectGroup
    {
        [field: SerializeField]
        public int GroupID { get; set; }
        
        [field: SerializeField]
        public string Note { get; set; }
        
        [field: SerializeField]
        public int[] ObjectIDs { get; set; }
    }
}
