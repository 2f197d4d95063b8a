/*
 * Holds a list of stat modifiers; the params constructor copies the given modifiers into a new
 * list, so with no arguments the list is empty.
 */
using System.Collections.Generic;
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class CharacterStatsModifier : ICharacterStatModifier {
        public List<IStatModifier> Modifiers { get; set; } = new();

        public CharacterStatsModifier() {
            Modifiers = new List<IStatModifier>();
        }
        
        public CharacterStatsModifier(params IStatModifier[] modifiers) {
            Modifiers = new List<IStatModifier>();
            // Passing a null array explicitly makes this loop throw NullReferenceException.
            foreach (IStatModifier modifier in modifiers) {
                Modifiers.Add(modifier);
            }
        }

    }
}
