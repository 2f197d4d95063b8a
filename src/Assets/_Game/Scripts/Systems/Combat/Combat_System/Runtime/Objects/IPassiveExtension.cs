/*
 * Exposes a single operation that disables a body shield.
 */
namespace CombatSystem.Core
{
    public interface IPassiveExtension
    {
        void DisableBodyShield();
    }
}
