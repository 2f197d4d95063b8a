/*
 * Stat IDs numbered from 1001, so they never collide with BaseStatDefinitions, which runs 1 to 14.
 */
namespace CombatSystem.Core
{
    public enum AdditionalStatDefinitions
    {
        max_hp_percent_regen = 1001,
        life_steal = 1002,
        healing_modify = 1003,
        weapon_ammo_bonus = 1004,
        hp_virtual = 1005,
        bullet_speed = 1006,
        bullet_lifetime = 1007,
        decrease_debuff_time = 1008,
    }
}
