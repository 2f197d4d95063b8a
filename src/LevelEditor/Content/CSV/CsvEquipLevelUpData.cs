/*
 * Row of equipment level-up data for an upgrade ID and level. The item, stat and detach-item lists
 * are all kept as raw, unparsed strings.
 */
using CombatSystem.Core;

namespace LevelEditor.Content.CSV
{
    public class CsvEquipLevelUpData : IEquipLevelUpData
    {
        public int ID { get; set; }
        public int objUpgradeId { get; set; }
        public int level { get; set; }
        public string ItemIDs { get; set; }
        public string ItemCounts { get; set; }
        public string StatIDs { get; set; }
        public string StatValues { get; set; }
        public string ItemDetachIDs { get; set; }
        public string ItemDetachCounts { get; set; }
    }
}
