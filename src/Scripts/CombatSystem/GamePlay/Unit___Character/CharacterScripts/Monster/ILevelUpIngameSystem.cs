/*
 * Links a character to its in-game level-up state and returns a character stat modifier through
 * GetChaStatModifier.
 */
using CombatSystem.Core;
using CombatSystem.GamePlay;

namespace CombatSystem.GamePlay
{
    public interface ILevelUpIngameSystem
    {
        IAttackableUnit Character { get; set; }
        ILevelUpIngame LevelUpIngame { get; set; }
        ICharacterStatModifier GetChaStatModifier();
    }
}
