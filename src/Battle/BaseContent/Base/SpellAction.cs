/*
 * The base spell action; its virtual ExecuteAction does nothing until a subclass overrides it.
 */
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class BaseSpellAction : ISpellAction {
        public virtual void ExecuteAction(ISpellActionParameter parameter) {
        }
    }
}
