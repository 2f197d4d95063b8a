/*
 * Extra settings for an adventure, keyed by adventure ID and floor index. It holds a first-buff
 * count, a buff pool, and resource and resource-value arrays.
 */
using CombatSystem.Core;
using LevelEditor.Core;

namespace LevelEditor.Content.CSV
{
    public class AdventureMode1AdditionalConfig : IAdventureMode1AdditionalConfig
    {
        public int AdventureID { get; set; }
        public int FloorIndex { get; set; }
        public int FirstBuffCount { get; set; }
        public int[] FirstBuffPool { get; set; }
        public int[] PlayResources { get; set; }
        public uint[] PlayResourceValues { get; set; }
    }
}
