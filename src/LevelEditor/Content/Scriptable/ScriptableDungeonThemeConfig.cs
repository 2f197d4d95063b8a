/*
 * An asset giving a name to one dungeon theme, keyed by ID.
 */
using LevelEditor.Core;
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    [CreateAssetMenu(fileName = "NewDungeonThemeConfig", menuName = "ScriptableContent/LevelEditor/DungeonThemeConfig", order = 0)]
    public class ScriptableDungeonThemeConfig : ScriptableObject, IDungeonThemeConfig
    {
        [field: SerializeField]
        public int ID { get; set; }
        [field: SerializeField]
        public string Name { get; set; }
    }
}
