/*
 * Describes read-only reward config for one dungeon, split into first-clear rewards and retry
 * rewards.
 */
using LevelEditor;
using System.Collections.Generic;

namespace LevelEditor.Core
{
    public interface IDungeonRewardConfig
    {
        int ID {  get; }
        int DungeonID { get; }
        /// <summary>
        /// Reward IDs and their values come as separate read-only sequences, with equipment rewards
        /// kept apart from plain rewards.
        /// </summary>
        IEnumerable<int> FirstRewards { get; }
        IEnumerable<int> FirstRewardValues { get; }
        IEnumerable<int> FirstRewardEquipments { get; }
        IEnumerable<int> FirstRewardEquipmentValues { get; }
        IEnumerable<int> RetryRewards { get; }
        IEnumerable<int> RetryRewardValues { get; }
        IEnumerable<int> RetryRewardEquipments { get; }
        IEnumerable<int> RetryRewardEquipmentValues { get; }
        int ModeLevel { get; }
        int RankID { get; }
    }
}
