/*
 * Pairs projectile data with its lifetime, speed and turn rate.
 */
namespace CombatSystem.Core
{
    public interface ICreateProjectileData
    {
        IProjectileData Data { get; }
        float LifeTime { get; }
        float Speed { get; }
        float TurnRate { get; }
    }
}
