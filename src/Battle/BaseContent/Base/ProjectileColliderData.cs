/*
 * The collider shape of a projectile: a type, a sphere radius, and a box size and center offset
 * given as float arrays.
 */
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class ProjectileColliderData : IProjectileColliderData {
        public ProjectileColliderType ColliderType { get; set; }
        public float SphereRadius { get; set; }
        public float[] BoxSize { get; set; }
        public float[] CenterOffset { get; set; }
    }
}
