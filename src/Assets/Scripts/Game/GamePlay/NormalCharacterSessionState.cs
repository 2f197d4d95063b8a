/*
 * Supplies the character id and the id for each equipment slot by reading serialized
 * ScriptableObject variables. Each getter reads its variable's current Value on every call, so a
 * change made to those assets elsewhere shows up at the next read, and an unassigned field only
 * fails when its own property is read.
 */
namespace CombatSystem.GamePlay
{
    using CombatSystem.Core;
    using ScriptableObjectArchitecture;
    using UnityEngine;

    public class NormalCharacterSessionState : ACharacterSessionState
    {
        /// <summary>
        /// Variable assets assigned in the inspector. Each property below reads exactly one of
        /// them.
        /// </summary>
        [SerializeField] IntVariable characterIdVariable;
        [SerializeField] StringVariable weaponIdVariable;
        [SerializeField] StringVariable gloverIdVariable;
        [SerializeField] StringVariable upperArmorIdVariable;
        [SerializeField] StringVariable lowerArmorIdVariable;
        [SerializeField] StringVariable ringIdVariable;
        [SerializeField] StringVariable necklaceIdVariable;

        public override int CharacterID
        {
            get
            {
                return characterIdVariable.Value;
            }
        }

        public override string WeaponID
        {
            get
            {
                return weaponIdVariable.Value;
            }
        }

        public override string GloverID
        {
            get
            {
                return gloverIdVariable.Value;
            }
        }

        public override string UpperArmorID
        {
            get
            {
                return upperArmorIdVariable.Value;
            }
        }

        public override string RingID
        {
            get
            {
                return ringIdVariable.Value;
            }
        }

        public override string NecklaceID
        {
            get
            {
                return necklaceIdVariable.Value;
            }
        }

        public override string LowerArmorID
        {
            get
            {
                return lowerArmorIdVariable.Value;
            }
        }
    }
}
