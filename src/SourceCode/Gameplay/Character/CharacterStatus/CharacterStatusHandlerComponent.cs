/*
 * Component that is its own ICharacterStatus, exposing eight CharacterSingleStatus fields through
 * IStatus properties. InitializeStatus just calls Clear, which replaces every field with a new
 * instance built from false and LogicalOperation.Or.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using Scripts.Configs;

namespace CombatSystem.GamePlay
{
    public class CharacterStatusHandlerComponent : ACharacterStatusHandler, ICharacterStatus
    {
        /// <summary>
        /// These public fields back the IStatus properties below, so assigning one changes what the
        /// matching property returns.
        /// </summary>
        public CharacterSingleStatus stun;
        public CharacterSingleStatus ignoreStun;
        public CharacterSingleStatus ignoreKnockBack;
        public CharacterSingleStatus ignoreDamage;
        public CharacterSingleStatus lockMovement;
        public CharacterSingleStatus hasBodyShield;
        public CharacterSingleStatus hasHeadshot;
        public CharacterSingleStatus lockRotation;

        /// <summary>
        /// Returns this component, so the handler and the status are the same object.
        /// </summary>
        public override ICharacterStatus CharacterStatus => this;

        public IStatus Stun            => stun;
        public IStatus IgnoreStun      => ignoreStun;
        public IStatus IgnoreKnockBack => ignoreKnockBack;
        public IStatus IgnoreDamage    => ignoreDamage;
        public IStatus LockMovement    => lockMovement;
        public IStatus LockRotation    => lockRotation;
        public IStatus HasBodyShield   => hasBodyShield;
        public IStatus HasHeadshot     => hasHeadshot;

        public override void InitializeStatus()
        {
            Clear();
        }

        /// <summary>
        /// Assigns new objects instead of resetting the old ones. An IStatus taken before the call
        /// still refers to the discarded instance, so read the properties again after clearing.
        /// </summary>
        public void Clear()
        {
            stun = new CharacterSingleStatus(false, LogicalOperation.Or);
            ignoreStun = new CharacterSingleStatus(false, LogicalOperation.Or);
            ignoreKnockBack = new CharacterSingleStatus(false, LogicalOperation.Or);
            ignoreDamage = new CharacterSingleStatus(false, LogicalOperation.Or);
            lockMovement = new CharacterSingleStatus(false, LogicalOperation.Or);
            lockRotation = new CharacterSingleStatus(false, LogicalOperation.Or);
            hasBodyShield = new CharacterSingleStatus(false, LogicalOperation.Or);
            hasHeadshot = new CharacterSingleStatus(false, LogicalOperation.Or);
        }
    }
}
