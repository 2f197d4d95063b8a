/*
 * Records damage dealt and finish time for a game, with a reset.
 */
namespace CombatSystem.Core
{
    public interface IGameRecordController
    {
        float CharacterDamageDeal { get; }
        float TimeFinish { get; }
        void Clear();
    }
}
