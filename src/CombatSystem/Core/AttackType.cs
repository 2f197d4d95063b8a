/*
 * Attack style, implicitly numbered 0 (None) to 3 (Mixed) in declaration order.
 */
namespace CombatSystem.Core
{
    public enum AttackType
    {
        None, Range, Melee, Mixed
    }
}
