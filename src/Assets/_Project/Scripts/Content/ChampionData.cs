/*
 * Holds one string key for each equipment slot of a champion: weapon, glove, upper and lower
 * armor, ring and necklace.
 */
using CombatSystem.Core;

namespace CombatSystem.Content
{
    public class ChampionData : IChampionData
    {
        public string WeaponIDKey { get; set; }
        public string GloverIDKey { get; set; }
        public string UpperArmorIDKey { get; set; }
        public string LowerArmorIDKey { get; set; }
        public string RingIDKey { get; set; }
        public string NecklaceIDKey { get; set; }
    }
}
