/*
 * An asset with the revive rules for a dungeon: the wait time, the revive limit, the health
 * restored on free and on paid revives, and the item costs.
 */
using LevelEditor.Core;
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    [CreateAssetMenu(fileName = "NewDungeonReviveConfig", menuName = "ScriptableContent/LevelEditor/DungeonReviveConfig", order = 0)]
    public class ScriptableDungeonReviveConfig : ScriptableObject, IDungeonReviveConfig
    {
        [field: SerializeField]
        public int ID { get; set; }
        [field: SerializeField]
        public float WaitTime { get; set; }
        [field: SerializeField]
        public int MaxReviveTime { get; set; }
        [field: SerializeField]
        public float FreeReviveHealthPercent { get; set; }
        [field: SerializeField]
        public float PayReviveHealthPercent { get; set; }
        [field: SerializeField]
        public DungeonReviveItemConfig[] ReviveItemsConfig { get; set; }
    }
}
