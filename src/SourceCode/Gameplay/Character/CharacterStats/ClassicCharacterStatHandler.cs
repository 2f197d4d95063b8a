/*
 * Supplies one CharacterStats, created with the component and returned on every access.
 */
using CombatSystem.Content;
using CombatSystem.Core;

namespace CombatSystem.GamePlay
{
    public class ClassicCharacterStatHandler : ACharacterStatHandler
    {
        private CharacterStats stats = new CharacterStats();

        public override ICharacterStats CharacterStats => stats;
    }
}
