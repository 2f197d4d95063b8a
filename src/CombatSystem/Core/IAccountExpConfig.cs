/*
 * Read-only pairing of an account level with an experience amount.
 */
namespace CombatSystem.Core
{
    public interface IAccountExpConfig
    {
        int Level { get; }
        int Exp { get; }
    }
}
