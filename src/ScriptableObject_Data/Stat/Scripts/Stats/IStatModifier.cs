/*
 * A modifier for one stat ID that carries the same five components as IStat, plus an IsModified
 * query.
 */
namespace CombatSystem.Core
{
    public interface IStatModifier
    {
        int StatID { get; set; }
        float BaseValue { get; set; }
        float BaseBonus { get; set; }
        float PercentBaseBonus { get; set; }
        float FlatBonus { get; set; }
        float PercentBonus { get; set; }

        bool IsModified();
    }
}
