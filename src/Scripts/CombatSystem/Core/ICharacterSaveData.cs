/*
 * Saved character progress; equipped weapon IDs share one string, and Unlock takes either
 * character data or an int.
 */
namespace CombatSystem.Core
{
	public interface ICharacterSaveData : ISavedData
	{
		int Level { get; set; }

		bool IsUnlock { get; set; }

		int RarityID { get; set; }

		string IdWeaponEquips { get; set; }

		void Unlock(ICharacterData data);

		void Unlock(int equipDefaultId);
	}
}
