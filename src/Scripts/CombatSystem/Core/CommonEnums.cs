/*
 * Shared enums for reward unlock status, spawn point kinds, team IDs and weapon types.
 */
using System;

namespace CombatSystem.Core
{
    public enum RewardUnlockStatus
    {
        Unavailable = -1,
        Unlocked = 0,
        Claimed = 1
    }

    public enum SpawnPointType
    {
        Player = 0,
        Creep = 1
    }

    public enum TeamId
    {
        None = 0,
        Neutral = 1,
        TeamA = 2,
        TeamMonster = 3,
        /// <summary>
        /// TeamB is 5, so the value 4 is skipped.
        /// </summary>
        TeamB = 5
    }

    /// <summary>
    /// Flags enum: the values are distinct powers of two, so kinds combine, e.g. Melee | OneHanded
    /// = 4 + 16 = 20; None is 1, not 0, so it is a real bit.
    /// </summary>
    [Flags]
    public enum WeaponType
    {
        None = 1,
        Melee = 4,
        Ranged = 8,
        OneHanded = 16,
        TwoHanded = 32
    }
}
