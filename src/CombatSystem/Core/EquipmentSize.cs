/*
 * Size classes S, M and L as 1 to 3, with 0 Undefined.
 */
namespace CombatSystem.Core
{
    public enum EquipmentSize
    {
        Undefined = 0,
        S = 1,
        M = 2,
        L = 3,
    }
}
