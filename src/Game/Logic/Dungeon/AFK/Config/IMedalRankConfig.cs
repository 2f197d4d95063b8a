/*
 * Describes a medal rank row: a begin and end condition range, an icon path and a display name.
 */
namespace LevelEditor.Core
{
    public interface IMedalRankConfig
    {
        int ID { get; set; }
        int BeginCondition { get; set; }
        int EndCondition { get; set; }
        string IconPath { get; set; }
        string Name { get; set; }
    }
}
