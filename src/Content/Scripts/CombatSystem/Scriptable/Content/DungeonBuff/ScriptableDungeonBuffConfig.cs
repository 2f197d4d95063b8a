/*
 * Editor-made asset for one dungeon buff offer. It holds the buff's ID and parent buff ID, its
 * name, level and tier, icon and background paths, and its note and description text. It also
 * holds the effect ID it applies, its DungeonBuffType, the hero attack type it targets and a turn
 * value. It only stores these values through IDungeonBuffConfig and performs no validation or
 * lookups itself.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Content.Scriptable
{
    [CreateAssetMenu(fileName = "NewDungeonBuffConfig", menuName = "ScriptableContent/DungeonBuff/DungeonBuffConfig", order = 0)]
    public class ScriptableDungeonBuffConfig : ScriptableObject, IDungeonBuffConfig
    {
        [field: SerializeField] public int BuffID { get; set; }
        [field: SerializeField] public int ParentBuffID { get; set; }
        [field: SerializeField] public string Name { get; set; }
        [field: SerializeField] public int Level { get; set; }
        [field: SerializeField] public string IconPath { get; set; }
        [field: SerializeField] public string BuffTypeIconPath { get; set; }
        [field: SerializeField] public string BuffTypeBackgroundPath { get; set; }
        [field: SerializeField] public string Note { get; set; }
        [field: SerializeField] public string Description { get; set; }
        [field: SerializeField] public int Tier { get; set; }
        [field: SerializeField] public int EffectID { get; set; }
        [field: SerializeField] public DungeonBuffType BuffType { get; set; }
        [field: SerializeField] public AttackType TargetHeroAttackType { get; set; }
        [field: SerializeField] public int Turn { get; set; }
    }
}
