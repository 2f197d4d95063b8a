/*
 * Total is the base value reduced by BaseBonus as a fraction: 10 with 0.2 gives 8.
 */
using CombatSystem.Core;

namespace CombatSystem.Content
{
    public class TimeReductionCalculator : BaseTotalCalculator
    {
        public override float CalculateTotal(IStat stat)
        {
            return stat.BaseValue * (1f - stat.BaseBonus);
        }
    }
}
