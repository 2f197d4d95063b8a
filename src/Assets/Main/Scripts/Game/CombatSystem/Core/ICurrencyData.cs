/*
 * Currency record that adds a display name to IData.
 */
namespace CombatSystem.Core
{
    public interface ICurrencyData : IData
    {
        string Name { get; }
    }
}
