/*
 * Carries the killer and victim units of a character death; the constructor stores both references
 * as given, null included.
 */
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class CharacterDieParameters : ICharacterDieParameter {
        public IAttackableUnit Killer { get; set; }
        public IAttackableUnit Victim { get; set; }

        public CharacterDieParameters(IAttackableUnit killer, IAttackableUnit victim) {
            Killer = killer;
            Victim = victim;
        }
    }
}
