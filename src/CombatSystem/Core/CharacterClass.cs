/*
 * Character class IDs 1 to 5, with 0 reserved for Undefined.
 */
namespace CombatSystem.Core
{
    public enum CharacterClass
    {
        Undefined = 0,
        Ranger = 1,
        Support = 2,
        Tanker = 3,
        Assassin = 4,
        Fighter = 5,
    }
}
