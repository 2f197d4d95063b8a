/*
 * Eight named status flags for a unit, each an IStatus, plus a single Clear method.
 */
namespace CombatSystem.Core
{
	public interface ICharacterStatus
	{
		IStatus Stun { get; }

		IStatus IgnoreStun { get; }

		IStatus IgnoreKnockBack { get; }

		IStatus IgnoreDamage { get; }

		IStatus LockMovement { get; }

		IStatus LockRotation { get; }

		IStatus HasBodyShield { get; }

		IStatus HasHeadshot { get;}

		void Clear();

	}
}
