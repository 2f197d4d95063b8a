using CombatSystem.Content;
using CombatSystem.Core;

namespace Helper
{
    /// The collider a projectile's data describes (shape, sphere radius, box size, centred on the model's offset).
    public static class ProjectileDataHelper
    {
        public static IProjectileColliderData GetProjectileColliderData(IProjectileData data)
        {
            return new ProjectileColliderData
            {
                ColliderType = data.ColliderType,
                SphereRadius = data.SphereRadius,
                BoxSize = data.BoxSize,
                CenterOffset = data.PositionOffset
            };
        }
    }
}
