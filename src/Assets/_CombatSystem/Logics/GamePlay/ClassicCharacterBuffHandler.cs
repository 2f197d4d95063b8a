/*
 * Concrete buff handler that owns one CharacterBuffs instance. InitializeCharacterBuffs swaps in a
 * fresh collection and sets Active. Clear empties the collection, drops the reference and resets
 * Active.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class ClassicCharacterBuffHandler : ACharacterBuffHandler
    {
        [field: SerializeField]
        public override bool Active { get; protected set; }

        public override ICharacterBuff CharacterBuff => characterBuff;

        private ICharacterBuff characterBuff = new CharacterBuffs();

        public override void InitializeCharacterBuffs()
        {
            characterBuff = new CharacterBuffs();
            Active = true;
        }

        public override void Clear()
        {
            characterBuff.ClearAllBuffs();
            // From here on CharacterBuff returns null until InitializeCharacterBuffs runs again,
            // and Clear needs that call before it can be used a second time.
            characterBuff = null;
            Active = false;
        }
    }
}
