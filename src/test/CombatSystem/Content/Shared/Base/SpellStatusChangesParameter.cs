/*
 * Records a spell's change from one SpellStatus to another; the constructor sets the spell and the
 * last and new status, and private setters keep them fixed afterwards.
 */
using CombatSystem.Core;

namespace CombatSystem.Content
{
    public class SpellStatusChangesParameter : ISpellStatusChangesParameter
    {
        public ISpell Spell { get; private set; }
        public SpellStatus LastStatus { get; private set; }
        public SpellStatus NewStatus { get; private set; }

        public SpellStatusChangesParameter(ISpell spell, SpellStatus lastStatus, SpellStatus newStatus)
        {
            Spell = spell;
            LastStatus = lastStatus;
            NewStatus = newStatus;
        }
    }
}
