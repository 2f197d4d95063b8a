/*
 * Reward record for a dungeon. It keeps separate reward and equipment sequences for first clears
 * and retry clears, plus a mode level and a rank ID.
 */
using LevelEditor.Core;
using System.Collections.Generic;

namespace LevelEditor.Content.CSV
{
    public class DungeonRewardConfig : IDungeonRewardConfig
    {
        public int ID { get; set; }
        public int DungeonID { get; set; }
        public IEnumerable<int> FirstRewards { get; set; }
        /// <summary>
        /// Each Values sequence sits beside its ID sequence, and nothing in this class checks that
        /// their lengths match.
        /// </summary>
        public IEnumerable<int> FirstRewardValues { get; set; }
        public IEnumerable<int> FirstRewardEquipments { get; set; }
        public IEnumerable<int> FirstRewardEquipmentValues { get; set; }
        public IEnumerable<int> RetryRewards { get; set; }
        public IEnumerable<int> RetryRewardValues { get; set; }
        public IEnumerable<int> RetryRewardEquipments { get; set; }
        public IEnumerable<int> RetryRewardEquipmentValues { get; set; }
        public int ModeLevel { get; set; }
        public int RankID { get; set; }
    }
}
