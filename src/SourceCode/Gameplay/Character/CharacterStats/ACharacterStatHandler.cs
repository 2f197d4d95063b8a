/*
 * Component base that exposes a character's stats, which each subclass supplies.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public abstract class ACharacterStatHandler : MonoBehaviour
    {
        public abstract ICharacterStats CharacterStats { get; }
    }
}
