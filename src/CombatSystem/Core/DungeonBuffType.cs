/*
 * Dungeon buff categories 1 to 4, with 0 reserved for Undefined.
 */
namespace CombatSystem.Core
{
    public enum DungeonBuffType
    {
        Undefined = 0,
        HeroBuff = 1,
        GunBuff = 2,
        SupportBuff = 3,
        PassiveSpellBuff = 4,
    }
}
