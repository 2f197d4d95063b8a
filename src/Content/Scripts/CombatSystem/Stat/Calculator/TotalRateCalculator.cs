/*
 * Total is base value plus base bonus; the percent and flat bonuses are ignored.
 */
using CombatSystem.Core;

namespace CombatSystem.Content
{
    public class TotalRateCalculator : BaseTotalCalculator
    {
        public override float CalculateTotal(IStat stat)
        {
            return stat.BaseValue + stat.BaseBonus;
        }
    }
}
