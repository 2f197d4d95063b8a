/*
 * Spell logic script that gets updates through IUpdate and behaviour calls through ISpellBehavior
 * for the spell it belongs to.
 */
namespace CombatSystem.Core
{
    public interface ISpellScript : IUpdate, ISpellBehavior
    {
        ISpell Spell { get; }
    }
}
