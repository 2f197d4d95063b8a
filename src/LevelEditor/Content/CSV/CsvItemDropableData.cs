/*
 * Drop table row for one dungeon floor. Item IDs, limit amounts and drop percents are raw strings,
 * alongside a minimum drop level and Min and Max integers.
 */
using CombatSystem.Core;

namespace LevelEditor.Content.CSV
{
    public class CsvItemDropableData : IItemDropableData
    {
        public int ID { get; set; }
        public int DungeonId { get; set; }
        public int DungeoFloor { get; set; }
        public string ItemIds { get; set; }
        public string LimitAmounts { get; set; }
        public string DropPercents { get; set; }
        public int MinLevelDrop { get; set; }
        public int Min { get; set; }
        public int Max { get; set; }
    }
}
