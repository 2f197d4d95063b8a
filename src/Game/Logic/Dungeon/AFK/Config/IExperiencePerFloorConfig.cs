/*
 * Describes dungeon config rows that hold an array of per-floor experience values.
 */
namespace LevelEditor.Core
{
    public interface IExperiencePerFloorConfig
    {
        int ID { get; set; }
        int DungeonID { get; set; }
        float[] Experiences { get; set; }
    }
}
