/*
 * Moments at which a spell effect applies, each a single bit so several can be OR-ed together; for
 * example, OnCast | OnAOE is 3.
 */
using System;

namespace CombatSystem.Core
{
    [Flags]
    public enum ApplyEffectType
    {
        None = 0,
        OnCast = 1 << 0,
        OnAOE = 1 << 1,
        OnProjectileReached = 1 << 2,
        OnProjectileHit = 1 << 3,
        OnStartDashing = 1 << 4,
        OnDashing = 1 << 5,
        OnStopDashing = 1 << 6,
        OnStartChannel = 1 << 7,
        OnFinishChannel = 1 << 8,
        /// <summary>
        /// Bit 9 (512) is unused; OnChannel takes 1024.
        /// </summary>
        OnChannel = 1 << 10,
        OnStartCast = 1 << 11,
        OnEndCast = 1 << 12,
    }
}
