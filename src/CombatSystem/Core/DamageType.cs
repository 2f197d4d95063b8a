/*
 * Damage kinds, Physic 0 and Magic 1; IAttackableUnit resists each separately.
 */
namespace CombatSystem.Core
{
    public enum DamageType
    {
        Physic,
        Magic
    }
}
