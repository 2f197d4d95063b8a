/*
 * Six equipment slot keys for a champion, each held as a string rather than an int.
 */
namespace CombatSystem.Core
{
    public interface IChampionData
    {
        string WeaponIDKey { get; set; }
        string GloverIDKey { get; set; }
        string UpperArmorIDKey { get; set; }
        string LowerArmorIDKey { get; set; }
        string RingIDKey { get; set; }
        string NecklaceIDKey { get; set; }
    }
}
