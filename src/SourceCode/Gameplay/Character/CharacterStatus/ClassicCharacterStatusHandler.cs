/*
 * CharacterStatus is null until InitializeStatus runs, and each later call replaces it with a
 * fresh CharacterStatus.
 */
using CombatSystem.Content;
using CombatSystem.Core;

namespace CombatSystem.GamePlay
{
    public class ClassicCharacterStatusHandler : ACharacterStatusHandler
    {
        private CharacterStatus characterStatus;
        public override ICharacterStatus CharacterStatus => characterStatus;

        public override void InitializeStatus()
        {
            characterStatus = new CharacterStatus();
        }
    }
}
