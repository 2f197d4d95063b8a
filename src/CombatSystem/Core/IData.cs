/*
 * Exposes a read-only integer identifier for data records.
 */
namespace CombatSystem.Core
{
    public interface IData
    {
        int ID { get; }
    }
}
