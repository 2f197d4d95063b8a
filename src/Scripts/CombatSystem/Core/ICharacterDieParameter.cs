/*
 * Read-only pair naming the killer unit and the victim unit.
 */
namespace CombatSystem.Core
{
    public interface ICharacterDieParameter
    {
        IAttackableUnit Killer { get; }
        IAttackableUnit Victim { get; }
    }
}
