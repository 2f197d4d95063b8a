/*
 * Default stat formula: ((base + base bonus) × (1 + percent base bonus) + flat bonus) × (1 +
 * percent bonus).
 */
using CombatSystem.Core;

namespace CombatSystem.Content
{
    public class BaseTotalCalculator : IStatTotalCalculator
    {
        public virtual float CalculateTotal(IStat stat)
        {
            return ((stat.BaseValue + stat.BaseBonus) * (1f + stat.PercentBaseBonus) + stat.FlatBonus) *
                   (1f + stat.PercentBonus);
        }
    }
}
