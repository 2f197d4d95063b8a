/*
 * Records a spell's move from one SpellState to another; the constructor sets all three values,
 * and private setters keep them fixed afterwards.
 */
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class SpellStateChangesParameter : ISpellStateChangesParameter {
        public ISpell Spell { get; private set; }
        public SpellState LastState { get; private set; }
        public SpellState NewState { get; private set; }

        public SpellStateChangesParameter(ISpell spell, SpellState lastState,
            SpellState newState) {
            Spell = spell;
            LastState = lastState;
            NewState = newState;
        }
    }
}
