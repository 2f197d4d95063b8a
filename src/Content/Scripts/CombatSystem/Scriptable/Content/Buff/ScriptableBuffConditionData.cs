/*
 * Editor-made asset describing a buff condition through IBuffConditionData: a condition type,
 * three float parameters named Cookie1 to Cookie3, and a script name. The asset only stores these
 * values and performs no checks on them.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Content.Scriptable
{
    [CreateAssetMenu(fileName = "BuffConditionData", menuName = "ScriptableContent/Buff/BuffConditionData", order = 2)]
    public class ScriptableBuffConditionData : ScriptableObject, IBuffConditionData
    {
        [field: SerializeField] public int ID { get; set; }
        [field: SerializeField] public BuffConditionType Type { get; set; }
        [field: SerializeField] public float Cookie1 { get; set; }
        [field: SerializeField] public float Cookie2 { get; set; }
        [field: SerializeField] public float Cookie3 { get; set; }
        [field: SerializeField] public string ScriptName { get; set; }
    }
}
