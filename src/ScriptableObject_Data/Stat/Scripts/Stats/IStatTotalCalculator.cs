/*
 * Strategy that computes a total from the whole IStat it receives, so different stats can combine
 * their components differently.
 */
namespace CombatSystem.Core
{
    public interface IStatTotalCalculator
    {
        float CalculateTotal(IStat stat);
    }
}
