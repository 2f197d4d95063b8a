/*
 * Editor-made asset describing one buff grant through IBuffAddData: which buff ID to apply, how it
 * is added (SpellBuffAddType) and a delay. It holds data only.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Content.Scriptable
{
    [CreateAssetMenu(fileName = "BuffAddData", menuName = "ScriptableContent/Buff/BuffAddData", order = 0)]
    public class ScriptableBuffAddData : ScriptableObject, IBuffAddData
    {
        [field: SerializeField] public int ID { get; set; }
        [field: SerializeField] public int BuffID { get; set; }
        [field: SerializeField] public SpellBuffAddType BuffAddType { get; set; }
        [field: SerializeField] public float Delay { get; set; }
    }
}
