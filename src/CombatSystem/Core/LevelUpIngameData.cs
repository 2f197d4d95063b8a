/*
 * Editor asset holding one in-game level-up: an ID, a character ID, and parallel arrays of stat
 * IDs and stat values.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Core
{
    [CreateAssetMenu(fileName = "LevelUpIngameData", menuName = "ScriptableContent/LevelUpIngameData", order = 0)]
    public class LevelUpIngameData : ScriptableObject, ILevelUpIngameData
    {
        [field: SerializeField] public int ID { get; set; }
        [field: SerializeField] public int ChaId { get; set; }
        /// <summary>
        /// Matched by index to GainStatValues when building the stat modifier.
        /// </summary>
        [field: SerializeField] public int[] GainStatIds { get; set; }
        [field: SerializeField] public float[] GainStatValues { get; set; }
    }
}
