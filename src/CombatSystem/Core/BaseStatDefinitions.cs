/*
 * Base stat IDs with explicit values 1 to 14, so 0 names no stat; extra stats continue from 1001
 * in AdditionalStatDefinitions.
 */
namespace CombatSystem.Core
{
    public enum BaseStatDefinitions
    {
        hp = 1,
        atk = 2,
        def = 3,
        evade_rate = 4,
        crit_rate = 5,
        move_spd = 6,
        attack_spd = 7,
        hp_gen = 8,
        reload_spd = 9,
        max_bullet = 10,
        hero_skill_cd_rate = 11,
        crit_dmg_rate = 12,
        weapon_skill_cd_rate = 13,
        maxmana = 14,
    }
}
