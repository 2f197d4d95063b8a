/*
 * Perk row tying an object and a skill to level and rarity unlock thresholds. Stat IDs and values
 * are left as raw strings.
 */
using CombatSystem.Core;

namespace LevelEditor.Content.CSV
{
    public class CsvPerkData : IPerkData
    {
        public int ID { get; set; }
        public int ObjectID { get; set; }
        public int SkillID { get; set; }
        public int LevelUnlock { get; set; }
        public int RarityUnlock { get; set; }
        public string StatIDs { get; set; }
        public string StatValues { get; set; }
    }
}
