/*
 * Projectile collider shapes and hit behaviours, each with explicit values and zero as None or
 * Custom.
 */
namespace CombatSystem.Core
{
    public enum ProjectileColliderType
    {
        None = 0,
        Box = 1,
        Sphere = 2
    }

    public enum ProjectileHitBehavior
    {
        Custom = 0,
        UnlimitedHit = 1,
        LimitedHit = 2
    }
}
