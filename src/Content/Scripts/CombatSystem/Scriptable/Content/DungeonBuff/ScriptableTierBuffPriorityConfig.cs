/*
 * Editor-made asset pairing a tier number with a float priority through ITierBuffPriorityConfig;
 * it holds that pair and nothing more.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Content.Scriptable
{
    [CreateAssetMenu(fileName = "NewTierPriorityConfig", menuName = "ScriptableContent/DungeonBuff/TierPriorityConfig", order = 0)]
    public class ScriptableTierBuffPriorityConfig: ScriptableObject, ITierBuffPriorityConfig
    {
        [field: SerializeField]
        public int Tier { get; set; }
        [field: SerializeField]
        public float Priority { get; set; }
    }
}
