/*
 * Holds a dungeon's array of float experience values under its own ID.
 */
using LevelEditor.Core;

namespace LevelEditor.Content.CSV
{
    public class ExperiencePerFloorConfig : IExperiencePerFloorConfig
    {
        public int ID { get; set; }
        public int DungeonID { get; set; }
        public float[] Experiences { get; set; }
    }
}
