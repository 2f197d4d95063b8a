/*
 * Row of equipment rarity-up data for an upgrade ID and rarity. The item, stat and detach lists
 * stay raw strings, and a float base-value bonus is added.
 */
using CombatSystem.Core;

namespace LevelEditor.Content.CSV
{
    public class CsvEquipRarityUpData : IEquipRarityUpData
    {
        public int ID { get; set; }
        public int ObjUpgradeId { get; set; }
        public int RarityID { get; set; }
        public string ItemIDs { get; set; }
        public string ItemCounts { get; set; }
        public string StatIDs { get; set; }
        public string StatValues { get; set; }
        public string ItemDetachIDs { get; set; }
        public string ItemDetachCounts { get; set; }
        public float BaseValueBonus { get; set; }
    }
}
