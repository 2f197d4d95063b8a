/*
 * An immutable set of values for creating an NPC; every property is get-only and is filled once by
 * the constructor.
 */
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class CreateNpcParameter : ICreateNpcParameter {
        public int CharacterID { get; }
        public int? SkinID { get; }
        public string Name { get; }
        public CharacterType CharacterType { get; }
        public TeamId Team { get; }
        /// <summary>
        /// Unsigned, so it cannot hold a negative level.
        /// </summary>
        public uint Level { get; }
        /// <summary>
        /// Both arrays are kept by reference, not copied, so a caller that changes an array after
        /// construction also changes what this object reports.
        /// </summary>
        public int[] OverridePassiveSpellIDs { get; }
        public int[] OverrideActiveSpellIDs { get; }

        public CreateNpcParameter(int characterID, int? skinID, string name, CharacterType characterType,
            TeamId team, uint level, int[] overridePassiveSpellIDs, int[] overrideActiveSpellIDs) {
            CharacterID = characterID;
            SkinID = skinID;
            Name = name;
            CharacterType = characterType;
            Team = team;
            Level = level;
            OverridePassiveSpellIDs = overridePassiveSpellIDs;
            OverrideActiveSpellIDs = overrideActiveSpellIDs;
        }
    }
}
