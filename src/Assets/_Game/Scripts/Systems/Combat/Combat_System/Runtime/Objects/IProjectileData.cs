namespace CombatSystem.Core
{
    /// <summary>
    /// Base class 
    /// </summary>
    public interface IProjectileData : IObjectData
    {
        int ProjectileID { get; set; }

        string Path { get; set; }

        string Name { get; set; }

        /// <summary>
        /// the namespace and script name
        /// </summary>
        string ProjectileScript { get; set; }

        /// <summary>
        /// Spell projectile type
        /// </summary>
        SpellProjectileFlyType FlyType { get; set; }

        /// <summary>
        /// Spell collider type 
        /// </summary>
        ProjectileColliderType ColliderType { get; set; }

        /// <summary>
        /// Duration life time of the projectile
        /// </summary>
        float LifeTime { get; set; }

        /// <summary>
        /// Speed of the projectile
        /// </summary>
        float Speed { get; set; }

        /// <summary>
        /// Turn rate of the projectile
        /// </summary>
        float TurnRate { get; set; }

        /// <summary>
        /// The projectile will collapse after hit
        /// </summary>
        float DelayDeadTime { get; set; }

        /// <summary>
        /// Allow hit target multiple times
        /// </summary>
        bool AllowHitSameTarget { get; set; }

        /// <summary>
        /// Can go through the obstacle
        /// </summary>
        bool CanPierceWall { get; set; }

        /// <summary>
        /// When go through the wall the projectile must stop
        /// </summary>
        bool CanBounce { get; set; }

        /// <summary>
        /// The projectile will face to the direction when it flies
        /// </summary>
        bool FaceToFlyDirection { get; set; }

        /// <summary>
        /// The limitation to hit the same target
        /// </summary>
        int HitTargetTimeLimitation { get; set; }

        /// <summary>
        /// The limitation count of go through the wall
        /// </summary>
        int ThroughWallTimeLimitation { get; set; }

        /// <summary>
        /// The banlimitation of the wall
        /// </summary>
        int BounceTimeLimitation { get; set; }

        // sphere collider data

        float SphereRadius { get; set; }

        // box collider data.
        float[] BoxSize { get; set; }

        float[] PositionOffset { get; set; }

        float[] Scale { get; set; }
    }


    public interface IProjectileColliderData
    {
        ProjectileColliderType ColliderType { get; }

        // sphere collider data
        float SphereRadius { get; }

        // box collider data
        float[] BoxSize { get; }
        float[] CenterOffset { get; }
    }
}
