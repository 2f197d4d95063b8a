/*
 * Inputs for spawning a non-player unit: character, skin, name, type, team, level and spell
 * overrides.
 */
namespace CombatSystem.Core
{
    public interface ICreateNpcParameter
    {
        int CharacterID { get; }
        /// <summary>
        /// Nullable, so a skin may be left unspecified.
        /// </summary>
        int? SkinID { get; }
        string Name { get; }
        CharacterType CharacterType { get; }
        TeamId Team { get; }
        uint Level { get; }
        int[] OverridePassiveSpellIDs { get; }
        int[] OverrideActiveSpellIDs { get; }
    }
}
