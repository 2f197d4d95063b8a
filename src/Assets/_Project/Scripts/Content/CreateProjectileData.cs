/*
 * Settings used to create a projectile: its projectile data plus lifetime, speed and turn rate.
 */
using CombatSystem.Core;

namespace CombatSystem.Content
{
    public class CreateProjectileData : ICreateProjectileData
    {
        public IProjectileData Data { get ; set ; }
        public float LifeTime { get ; set ; }
        public float Speed { get ; set ; }
        public float TurnRate { get ; set; }
    }
}
