/*
 * Obstacle object notified when a game begins and when it finishes.
 */
namespace CombatSystem.Core
{
    public interface IGameBarrier : IObstacle, IGameObject
    {
        void OnGameBegin();
        void OnGameFinish();
    }
}
