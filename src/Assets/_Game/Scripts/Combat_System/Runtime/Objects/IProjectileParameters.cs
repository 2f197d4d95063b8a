namespace CombatSystem.Core
{
    public interface IProjectileParameters
    {
        /// <summary>
        /// Can go through obstacle 
        /// </summary>
        bool CanThroughWall { get; set; }

        /// <summary>
        /// Time limitation to go through wall
        /// </summary>
        int LimitedThroughWallTime { get; set; }

        /// <summary>
        /// Hit wall count
        /// </summary>
        int ThroughWallTime { get; set; }

        /// <summary>
        /// Can bounce 
        /// </summary>
        bool CanBounce { get; set; }

        /// <summary>
        /// Time limitation to bounce wall
        /// </summary>
        int LimitedBounceTime { get; set; }

        /// <summary>
        /// Bounch count
        /// </summary>
        int BounceTime { get; set; }

        /// <summary>
        /// Allow Hit Same Target
        /// </summary>
        bool AllowHitSameTarget { get; set; }

        /// <summary>
        /// Time limitation to hit same target
        /// </summary>
        int LimitedTargetHitTime { get; set; }

        /// <summary>
        /// Hit target count
        /// </summary>
        int HitTargetTime { get; set; }
    }
}
