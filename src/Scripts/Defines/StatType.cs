/*
 * Stat identifiers with explicit values, None = 0 and 1 to 13, so reordering the members keeps
 * each number.
 */
namespace Game.Defines
{
    public enum StatType {
        None = 0,
        Hp = 1,
        Attack = 2,
        Defense = 3,
        EvadeRate = 4,
        CritRate = 5,
        MoveSpeed = 6,
        AttackSpeed = 7,
        HpRegen = 8,
        ReloadSpeed = 9,
        MaxBullet = 10,
        SkillCoolDown = 11,
        CritDamage = 12,
        WeaponCoolDown = 13
    }
}
