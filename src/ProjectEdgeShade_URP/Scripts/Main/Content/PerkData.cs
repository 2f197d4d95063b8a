/*
 * ScriptableObject asset, made from the ScriptableContent/PerkData menu. It holds a perk's ids,
 * unlock level and rarity, and its stat ids and values as strings, all serialized through
 * auto-property backing fields.
 */
using CombatSystem.Core;
using ScriptableObjectArchitecture;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    [CreateAssetMenu(fileName = "PerkData", menuName = "ScriptableContent/PerkData", order = 0)]
    public class PerkData : ScriptableObject, IPerkData
    {
        [field: SerializeField] public int ID { get; set; }
        [field: SerializeField] public int ObjectID { get; set; }
        [field: SerializeField] public int SkillID { get; set; }
        [field: SerializeField] public int LevelUnlock { get; set; }
        [field: SerializeField] public int RarityUnlock { get; set; }
        [field: SerializeField] public string StatIDs { get; set; }
        [field: SerializeField] public string StatValues { get; set; }
    }
}
