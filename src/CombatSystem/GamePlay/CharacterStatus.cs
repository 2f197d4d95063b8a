/*
 * Holds eight independent character flags, each a CharacterSingleStatus combined with OR over a
 * false base, so a flag reads true once any true modifier is added. The properties are null until
 * Clear runs, and each Clear replaces every flag with a new object, which drops all modifiers.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class CharacterStatus : ICharacterStatus
    {
        public IStatus Stun { get; private set; }
        public IStatus IgnoreStun { get; private set; }
        public IStatus IgnoreKnockBack { get; private set; }
        public IStatus IgnoreDamage { get; private set; }
        public IStatus LockMovement { get; private set; }
        public IStatus LockRotation { get; private set; }
        public IStatus HasBodyShield { get; private set; }
        public IStatus HasHeadshot { get; private set; }

        public void Clear()
        {
            // With OR over false, modifiers [false, true] give true, and an empty list gives
            // false.
            Stun = new CharacterSingleStatus(false, LogicalOperation.Or);
            IgnoreStun = new CharacterSingleStatus(false, LogicalOperation.Or);
            IgnoreKnockBack = new CharacterSingleStatus(false, LogicalOperation.Or);
            IgnoreDamage = new CharacterSingleStatus(false, LogicalOperation.Or);
            LockMovement = new CharacterSingleStatus(false, LogicalOperation.Or);
            LockRotation = new CharacterSingleStatus(false, LogicalOperation.Or);
            HasBodyShield = new CharacterSingleStatus(false, LogicalOperation.Or);
            HasHeadshot = new CharacterSingleStatus(false, LogicalOperation.Or);
        }
    }
}
