/*
 * Rarity-up row for an upgrade ID and rarity, with item and stat lists as raw strings. Unlike the
 * equipment variant, it has no detach lists or base bonus.
 */
using CombatSystem.Core;

namespace LevelEditor.Content.CSV
{
    public class CsvRarityUpData : IRarityUpData
    {
        public int ID { get; set; }
        public int ObjUpgradeId { get; set; }
        public int RarityID { get; set; }
        public string ItemIDs { get; set; }
        public string ItemCounts { get; set; }
        public string StatIDs { get; set; }
        public string StatValues { get; set; }
    }
}
