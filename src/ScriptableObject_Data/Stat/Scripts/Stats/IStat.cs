/*
 * Contract for one stat instance: its definition, five stored components (base value, base bonus,
 * percent base bonus, flat bonus, percent bonus) and a Total worked out through a pluggable
 * calculator. Modifiers are applied and removed through the interface, and the formatting methods
 * render the values as text.
 */
using System;

namespace CombatSystem.Core
{
    public interface IStat
    {
        #region Data
        IStatDefinition StatData { get; }
        float BaseValue { get; set; }
        float BaseBonus { get; set; }
        float PercentBaseBonus { get; set; }
        float FlatBonus { get; set; }
        float PercentBonus { get; set; }
        /// <summary>
        /// Read-only here; IStatTotalCalculator.CalculateTotal receives the whole IStat, so it can
        /// derive a total from the components above.
        /// </summary>
        float Total { get; }
        IStatTotalCalculator StatTotalCalculator { get; }
        #endregion
        #region Action
        void ApplyStatModifier(IStatModifier modifier);
        void RemoveStatModifier(IStatModifier modifier);
        string TotalFormat();
        string GetBaseValueStringFormat();
        string GetDiffValueStringFormat();
        string BaseValueFormat();
        #endregion
    }
}
