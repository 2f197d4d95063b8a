/*
 * Abstract component contract for a character's buff collection: it sets the collection up,
 * exposes it with an active flag, and clears it.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public abstract class ACharacterBuffHandler : MonoBehaviour
    {
        public abstract bool Active { get; protected set; }
        public abstract ICharacterBuff CharacterBuff { get; }

        public abstract void InitializeCharacterBuffs();
        public abstract void Clear();
    }
}
