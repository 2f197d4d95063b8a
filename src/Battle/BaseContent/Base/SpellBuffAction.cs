/*
 * A spell action subclass that adds nothing, so ExecuteAction keeps the base no-op.
 */
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class SpellBuffAction : BaseSpellAction {
    }
}
