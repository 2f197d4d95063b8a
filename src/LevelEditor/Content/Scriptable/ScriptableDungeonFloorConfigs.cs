/*
 * An asset that holds a list of dungeon floor configs so they can be edited together.
 */
using System.Collections.Generic;
using LevelEditor.Content.CSV;
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    [CreateAssetMenu(fileName = "NewDungeonFloorsConfig", menuName = "ScriptableContent/LevelEditor/DungeonFloorsConfig", order = 0)]
    public class ScriptableDungeonFloorsConfig : ScriptableObject
    {
        /// <summary>
        /// Because it is static, Unity does not serialize it, and all instances share one value.
        /// </summary>
        public static int ID { get; set; }
        public List<DungeonFloorConfig> configs;
    }
}
