/*
 * Base projectile behaviour holding the projectile and an Enabled flag. Scripts start enabled, and
 * all three hooks are empty virtuals for subclasses to override.
 */
using CombatSystem.Core;

namespace CombatSystem.Scripts
{
    public class ProjectileScript : IProjectileScript
    {
        public bool Enabled { get; set; }

        public ISpellProjectile Projectile { get; set; }

        public ProjectileScript(ISpellProjectile projectile)
        {
            Projectile = projectile;
            Enabled = true;
        }

        public virtual void OnUpdate(float deltaTime)
        {
            if (!Enabled)
            {
            }
        }
        
        public virtual void OnFixedUpdate(float deltaTime)
        {
            if (!Enabled)
            {
            }
        }

        public virtual void OnProjectileSetDie()
        {
        }
    }
}
