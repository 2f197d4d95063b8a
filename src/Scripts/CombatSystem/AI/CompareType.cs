/*
 * Comparison operators for AI conditions; the values are implicit, so reordering the members
 * renumbers them.
 */
namespace CombatSystem.GamePlay.AI
{
    public enum CompareType
    {
        NotEqual,
        Equal,
        LessThan,
        LargeThan,
        LessOrEqual,
        LargeOrEqual
    }

}
