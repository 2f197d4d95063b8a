/*
 * Something spent in integer amounts, with a separate check for whether an amount can be spent.
 */
namespace CombatSystem.Core
{
    public interface IConsumable
    {
        void Consume(int amount);
        bool CanConsume(int amount);
    }
}
