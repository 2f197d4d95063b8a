/*
 * A passive spell reduced to a read-only enabled flag.
 */
namespace CombatSystem.Core
{
    public interface IPassiveSpell
    {
        bool Enabled { get; }
    }
}
