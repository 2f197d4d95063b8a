/*
 * Describes extra per-floor setup for an adventure mode: a first buff count and pool, and play
 * resources paired with unsigned values.
 */
namespace LevelEditor.Core
{
    public interface IAdventureMode1AdditionalConfig
    {
        public int AdventureID { get; set; }
        public int FloorIndex { get; set; }
        public int FirstBuffCount { get; set; }
        public int[] FirstBuffPool { get; set; }
        public int[] PlayResources { get; set; }
        public uint[] PlayResourceValues { get; set; }
    }
}
