/*
 * Condition kinds returned by IBuffConditionData.Type and IBuffCondition.GetType. The values are
 * positional, so inserting a member renumbers every later one.
 */
namespace CombatSystem.Core
{
    public enum BuffConditionType
    {
        Always,

        Hp,
        MaxHp,
        Bullet,
        MaxBullet,

        IsCombat,
        Buff,
        BuffType,
        BuffLevel,
        IsMove,
        EnemyInRange,
        IsCharging,
        IsPlayer,
        IsMonsterType
    }
}
