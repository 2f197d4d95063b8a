/*
 * Equipment set row with collection and set IDs and a name. The stats and the 2-, 4- and 6-piece
 * values are each stored as unparsed strings.
 */
using CombatSystem.Core;
using LevelEditor.Core;

namespace LevelEditor.Content.CSV
{
    public class CsvEquipmentSetData : IEquipmentSetData
    {
        public int CollectionID { get; set; }
        public int ID { get; set; }
        public string Name { get; set; }
        public string Stats { get; set; }
        public string Set2Value { get; set; }
        public string Set4Value { get; set; }
        public string Set6Value { get; set; }
    }
}
