/*
 * ScriptableObject asset, created from the editor's asset menu, that pairs a CharacterClass value
 * with a display name and an icon path.
 */
using CombatSystem.Core;
using UnityEngine;
namespace CombatSystem.GamePlay
{   
    [CreateAssetMenu(fileName = "CharacterClassData", menuName = "ScriptableContent/CharacterClassData", order = 0)]
    public class CharacterClassData : ScriptableObject
    {
        public CharacterClass CharacterClass;
        public string Name;
        public string IconPath;
    }
}
