/*
 * Combinable power-of-two cast targeting flags; for example, Self | Target is 3.
 */
using System;

namespace CombatSystem.Core
{
    [Flags]
    public enum CastingType
    {
        Self = 1,
        Target = 2,
        Location = 4,
        SelfDirection = 8,
        AOE = 16
    }
}
