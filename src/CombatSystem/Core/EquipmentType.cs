/*
 * Equipment slot kinds with explicit values; 2 is unassigned, so Gloves starts at 3 and the values
 * end at 10.
 */
namespace CombatSystem.Core
{
    public enum EquipmentType
    {
        Undefined = 0,
        Weapon = 1,
        Gloves = 3,
        Armor = 4,
        Boots = 5,
        Necklace = 6,
        Backpack = 7,
        Hat = 8,
        Pet = 9,
        Ring = 10,
    }
}
