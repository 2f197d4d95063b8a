/*
 * Read-only inputs for creating a champion: character ID, a nullable skin ID, level, and six
 * equipment slot keys as strings.
 */
namespace CombatSystem.Core
{
    public interface ICreateChampionParameters
    {
        int CharacterID { get; }
        int? SkinID { get; }
        int Level { get; }

        string WeaponIDKey { get; }
        string GloverIDKey { get; }
        string UpperArmorIDKey { get; }
        string LowerArmorIDKey { get; }
        string RingIDKey { get; }
        string NecklaceIDKey { get; }
    }
}
