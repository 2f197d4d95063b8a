/*
 * Asset pairing an attack type with a display name and an icon path, created from the
 * ScriptableContent/AttackTypeData menu.
 */
using UnityEngine;
using CombatSystem.Core;

namespace CombatSystem.GamePlay
{
    [CreateAssetMenu(fileName = "AttackTypeData", menuName = "ScriptableContent/AttackTypeData", order = 0)]
    public class AttackTypeData : ScriptableObject
    {
        public AttackType AttackType;
        public string Name;
        public string IconPath;
    }
}
