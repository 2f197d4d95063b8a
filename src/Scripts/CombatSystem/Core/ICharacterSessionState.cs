/*
 * Read-only snapshot of a character ID plus six equipment slot IDs held as strings.
 */
namespace CombatSystem.Core
{
	public interface ICharacterSessionState
	{
		int CharacterID { get; }

		string WeaponID { get; }

		string GloverID { get; }

		string UpperArmorID { get; }

		string LowerArmorID { get; }

		string RingID { get; }

		string NecklaceID { get; }
	}
}
