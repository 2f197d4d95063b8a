/*
 * Checks whether a dungeon is unlocked against a set of progress records, and supplies a lock
 * reason text.
 */
using System.Collections.Generic;

namespace LevelEditor.Core
{
    public interface IDungeonUnlockCondition
    {
        int ID { get; set; }
        bool ValidateCondition(IDungeonConfig dungeon, IEnumerable<IDungeonProgress> dungeonPlayHistory);
        string GetLockReason();
    }
}
