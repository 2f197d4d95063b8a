/*
 * Abstract base for the character session state component. It exposes read-only abstract
 * properties for the character ID and the equipment ID strings, which subclasses supply.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public abstract class ACharacterSessionState : MonoBehaviour, ICharacterSessionState
    {
        public abstract int CharacterID { get; }

        public abstract string WeaponID { get; }
        
        public abstract string GloverID { get; }
        
        public abstract string UpperArmorID { get; }
        
        public abstract string RingID { get; }
        
        public abstract string NecklaceID { get; }
        
        public abstract string LowerArmorID { get; }
    }
}
