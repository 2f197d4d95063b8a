/*
 * Holds one stat's five components as SafeFloat values and derives a total through a pluggable
 * IStatTotalCalculator. The total is then formatted according to the stat definition and clamped
 * to the definition's Min and Max. Every setter marks the stat dirty, so Total recomputes lazily
 * on its next read. ApplyStatModifier and RemoveStatModifier add or subtract a modifier's
 * components and recompute the cached total at once. The string helpers show values either as
 * percentages (Float format, ×100) or as plain numbers, and show a positive difference between
 * Total and BaseValue as a bonus.
 */
using CombatSystem.Core;
using SafeValue = Med.SafeValue;
using UnityEngine;

namespace CombatSystem.Content
{
    [System.Serializable]
    public class Stat : IStat
    {
        [SerializeField] private SafeValue.SafeFloat baseValue;
        [SerializeField] private SafeValue.SafeFloat baseBonus;
        [SerializeField] private SafeValue.SafeFloat percentBaseBonus;
        [SerializeField] private SafeValue.SafeFloat flatBonus;
        [SerializeField] private SafeValue.SafeFloat percentBonus;
        /// <summary>
        /// Dirty flag for the cached total: every component setter sets it, and Total clears it
        /// after recomputing.
        /// </summary>
        [SerializeField] private bool                isModified;
        /// <summary>
        /// Only the first constructor sets StatData and StatTotalCalculator. Total, the modifier
        /// methods and the string helpers all read them, so a stat built with the single-argument
        /// constructor must not reach those members.
        /// </summary>
        public IStatDefinition         StatData             { get; }
        public IStatTotalCalculator    StatTotalCalculator  { get; }

        public float BaseValue
        {
            set
            {
                isModified = true;
                baseValue.Value = value;
            }
            get => baseValue.Value;
        }
        public float PercentBonus
        {
            set
            {
                isModified    = true;
                percentBonus.Value = value;
            }
            get => percentBonus.Value;
        }
        public float BaseBonus
        {
            set
            {
                isModified            = true;
                baseBonus.Value = value;
            }
            get => baseBonus.Value;
        }
        public float PercentBaseBonus
        {
            set
            {
                isModified = true;
                percentBaseBonus.Value = value;
            }
            get => percentBaseBonus.Value;
        }
        public float FlatBonus
        {
            set
            {
                isModified = true;
                flatBonus.Value = value;
            }
            get => flatBonus.Value;
        }
        /// <summary>
        /// Cached result from the last computation by Total or by a modifier call; it can be stale
        /// while isModified is true.
        /// </summary>
        [SerializeField] SafeValue.SafeFloat total;
        public float Total
        {
            get
            {
                if (isModified)
                {
                    // The raw total is formatted (rounded for Int stats) before it is clamped.
                    // Example: base 10, base bonus 2, percent base bonus 0.5, flat 3 and percent
                    // 0.1 give ((12 × 1.5) + 3) × 1.1 = 23.1. An Int stat rounds that to 23 and
                    // then clamps it to Min..Max.
                    total.Value = Mathf.Clamp(FormatTotal(StatTotalCalculator.CalculateTotal(this), StatData.ValueFormat), StatData.Min, StatData.Max);
                    isModified = false;
                }
                return total.Value;
            }
        }

        /// <summary>
        /// Int stats round to the nearest integer through Mathf.RoundToInt, and every other format
        /// passes the value through unchanged; subclasses may override this.
        /// </summary>
        protected virtual float FormatTotal(float value, StatValueFormat formatType)
        {
            return formatType switch
            {
                StatValueFormat.Int => Mathf.RoundToInt(value),
                _ => value,
            };
        }
        /// <summary>
        /// The components are set through the properties, which marks the stat modified, so the
        /// first Total read computes the total.
        /// </summary>
        public Stat(IStatDefinition statData, IStatTotalCalculator statTotalCalculator, float baseValue = 0f)
        {
            StatData            = statData;
            BaseValue           = baseValue;
            BaseBonus           = 0f;
            PercentBaseBonus    = 0f;
            FlatBonus           = 0f;
            PercentBonus        = 0f;
            StatTotalCalculator = statTotalCalculator;
        }

        /// <summary>
        /// Leaves StatData and StatTotalCalculator null.
        /// </summary>
        public Stat(float baseValue = 0f)
        {
            BaseValue = baseValue;
            BaseBonus = 0f;
            PercentBaseBonus = 0f;
            FlatBonus = 0f;
            PercentBonus = 0f;
        }

        public void ApplyStatModifier(IStatModifier modifier)
        {
            // StatModifier always reports true here, so this guard only matters for IStatModifier
            // implementations that can return false.
            if (modifier.IsModified() == false)
                return;

            BaseValue        += modifier.BaseValue;
            BaseBonus        += modifier.BaseBonus;
            PercentBaseBonus += modifier.PercentBaseBonus;
            FlatBonus        += modifier.FlatBonus;
            PercentBonus     += modifier.PercentBonus;
            // Recomputes right away, formatting first and then clamping to Min..Max, as Total
            // does. The setters above have also set isModified, so the next Total read computes
            // the same value again.
            total.Value       = Mathf.Max(Mathf.Min(FormatTotal(StatTotalCalculator.CalculateTotal(this), StatData.ValueFormat), StatData.Max), StatData.Min);
        }

        /// <summary>
        /// Subtracting a modifier that was applied restores the components, apart from float
        /// rounding. The stat keeps no list of applied modifiers, so removing one that was never
        /// applied still subtracts its values.
        /// </summary>
        public void RemoveStatModifier(IStatModifier modifier)
        {
            if (modifier.IsModified() == false)
                return;

            BaseValue        -= modifier.BaseValue;
            BaseBonus        -= modifier.BaseBonus;
            PercentBaseBonus -= modifier.PercentBaseBonus;
            FlatBonus        -= modifier.FlatBonus;
            PercentBonus     -= modifier.PercentBonus;
            total.Value       = Mathf.Max(Mathf.Min(FormatTotal(StatTotalCalculator.CalculateTotal(this), StatData.ValueFormat), StatData.Max), StatData.Min);
        }

        public string TotalFormat()
        {
            // The bonus is Total minus BaseValue, so bonuses, formatting and clamping all count
            // toward it, and nothing is shown when it is zero or negative. Example for a Float
            // stat: base 0.1 with total 0.15 gives "10.0% <color=#40AC1A>(+5.0%)".
            float diff = Total - BaseValue;
            bool isFloatFormat = StatData.ValueFormat == StatValueFormat.Float;
            string diffString = string.Empty;

            string baseValueString;
            if (isFloatFormat) 
            {
                baseValueString = $"{BaseValue*100f:0.0}%";
                if(diff > 0f)
                    diffString = $"<color=#40AC1A>(+{diff*100f:0.0}%)";
            }         
            else
            {
                baseValueString = BaseValue.ToString();
                if (diff > 0f)
                    diffString = $"<color=#40AC1A>(+{diff: 0.0})";
            }

            return $"{baseValueString} {diffString}";
        }

        public string GetBaseValueStringFormat()
        {
            var isFloatValue = StatData.ValueFormat == StatValueFormat.Float;
            // Float stats show as a percentage with one decimal, so a base of 0.125 becomes
            // "12.5%".
            return isFloatValue ? $"{BaseValue * 100f:0.0}%" : BaseValue.TruncateFloat(2);
        }

        public string GetTotalValueStringFormat()
        {
            var isFloatValue = StatData.ValueFormat == StatValueFormat.Float;
            return isFloatValue ? $"{Total * 100f:0.0}%" : Total.ToString();
        }

        /// <summary>
        /// Returns an empty string unless the total exceeds the base value; unlike TotalFormat, it
        /// adds no color tag.
        /// </summary>
        public string GetDiffValueStringFormat()
        {
            var diff = Total - BaseValue;
            if (diff <= 0)
                return "";
            
            var isFloatValue = StatData.ValueFormat == StatValueFormat.Float;
            return isFloatValue ? $"(+{diff * 100f:0.0}%)" : $"(+{diff.TruncateFloat(2)})";
        }

        /// <summary>
        /// Formats Total, not BaseValue, and returns the same text as GetTotalValueStringFormat.
        /// </summary>
        public string BaseValueFormat()
        {
            var isFloatValue = StatData.ValueFormat == StatValueFormat.Float;
            var value = isFloatValue ? $"{Total * 100f:0.0}%" : Total.ToString();
            return value;
        }
    }
}
