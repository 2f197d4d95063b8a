/*
 * Combinable reset triggers as power-of-two flags; for example, Level | RetryCount is 3.
 */
using System;

namespace CombatSystem.Core
{
    [Flags]
    public enum AdventureResetType
    {
        Level = 1,
        RetryCount = 2,
        DateTimeReset = 4
    }
}
