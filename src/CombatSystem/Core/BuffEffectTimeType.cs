/*
 * Effect timing kind; numbering starts at 1, so Continued is 2 and 0 is unnamed.
 */
namespace CombatSystem.Core
{
    public enum BuffEffectTimeType
    {
        Moment = 1,
        Continued,
    }
}
