/*
 * Medal rank row with an ID, begin and end condition values, an icon path and a name.
 */
using LevelEditor.Core;

namespace LevelEditor.Content.CSV
{
    public class MedalRankConfig : IMedalRankConfig
    {
        public int ID { get; set; }
        public int BeginCondition { get; set; }
        public int EndCondition { get; set; }
        public string IconPath { get; set; }
        public string Name { get; set; }
    }
}
