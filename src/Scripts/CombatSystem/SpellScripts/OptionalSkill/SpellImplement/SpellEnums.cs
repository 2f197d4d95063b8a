/*
 * Spell enums: flag sets for when an area effect applies, what a spell does and how a projectile
 * flies, plus plain enums for action type, area shape, buff target, slot, state and spell type.
 */
using System;

namespace CombatSystem.Core
{
    /// <summary>
    /// Bits start at 1 &lt;&lt; 1, so bit 0 is unused and None = 0 means no trigger.
    /// </summary>
    [Flags]
    public enum SpellAOEApplyType
    {
        None = 0,
        OnProjectileHit = 1 << 1,
        OnProjectileReachTarget = 1 << 2,
        OnStartCast = 1 << 3,
        OnCasting = 1 << 4,
        OnStartChanneling = 1 << 5,
        OnChanneling = 1 << 6,
        WhileDashing = 1 << 7,
        OnStopDashing = 1 << 8
    }

    [Flags]
    public enum SpellActionFlag
    {
        /// <summary>
        /// Custom = 1 is bit 0, so a zero value matches no named member.
        /// </summary>
        Custom = 1 << 0,
        Buff = 1 << 1,
        Damage = 1 << 2,
        Heal = 1 << 3
    }

    public enum SpellActionType
    {
        Damage = 1,
        Heal = 2
    }

    public enum SpellAoeType
    {
        None = 0,
        AoeCircle = 2,
        AoeCone = 3,
        AoeRect = 4
    }

    public enum SpellBuffAddType
    {
        Undefined = 0,
        Owner = 1,
        Target = 2,
        /// <summary>
        /// Both = 3 equals Owner | Target numerically, though this enum is not marked Flags.
        /// </summary>
        Both = 3
    }

    [Flags]
    public enum SpellProjectileFlyType
    {
        Custom = 1 << 0,
        OnDirection = 1 << 1,
        ToDestination = 1 << 2,
        FollowTarget = 1 << 3,
        ByPath = 1 << 4,
        Static = 1 << 5,
        FollowIfFoundTarget = 1 << 6,
        ThroughObstacle = 1 << 7
    }

    /// <summary>
    /// Byte-backed: NormalAttackSlot 255 and None 254 sit at the top of the byte range.
    /// </summary>
    public enum SpellSlotType : byte
    {
        NormalAttackSlot = 255,
        PassiveSlot = 0,
        ActiveSlot = 64,
        None = 254
    }

    /// <summary>
    /// Unknown = -1 lies outside the 0 to 6 range of the other states.
    /// </summary>
    public enum SpellState
    {
        Ready = 0,
        Casting = 1,
        Channeling = 2,
        WaitForCast = 3,
        Cooldown = 4,
        Reload = 5,
        Dashing = 6,
        Unknown = -1
    }

    public enum SpellType
    {
        Undefined = 0,
        Active = 1,
        Passive = 2
    }
}
