/*
 * Component base exposing character status, which subclasses create or reset in InitializeStatus.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public abstract class ACharacterStatusHandler : MonoBehaviour
    {
        public abstract ICharacterStatus CharacterStatus { get; }
        public abstract void InitializeStatus();
    }
}
