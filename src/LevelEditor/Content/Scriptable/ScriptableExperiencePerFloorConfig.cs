/*
 * An asset holding a table of experience values for one dungeon.
 */
using LevelEditor.Core;
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    [CreateAssetMenu(fileName = "NewExperiencePerFloorConfig", menuName = "ScriptableContent/LevelEditor/ExperiencePerFloorConfig", order = 0)]
    public class ScriptableExperiencePerFloorConfig : ScriptableObject, IExperiencePerFloorConfig
    {
        [field: SerializeField]
        public int ID { get; set; }
        [field: SerializeField]
        public int DungeonID { get; set; }
        /// <summary>
        /// Holds one float per entry; this class does not check the table's length or its values.
        /// </summary>
        [field: SerializeField]
        public float[] Experiences { get; set; }
    }
}
