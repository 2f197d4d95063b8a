/*
 * Carries a stat ID and the five component deltas that Stat.ApplyStatModifier adds and
 * RemoveStatModifier subtracts. Components left unspecified default to zero, so a modifier that
 * sets only one component leaves the other components of the stat unchanged.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Content
{
    public class StatModifier : IStatModifier
    {
        public StatModifier(int statID, float baseValue = 0f, float baseBonus = 0f, float percentBaseBonus = 0f,
            float flatBonus = 0f, float percentBonus = 0f)
        {
            StatID           = statID;
            BaseValue        = baseValue;
            BaseBonus        = baseBonus;
            PercentBaseBonus = percentBaseBonus;
            FlatBonus        = flatBonus;
            PercentBonus     = percentBonus;
        }

        public int   StatID           { get; set; }
        public float BaseValue        { get; set; }
        public float BaseBonus        { get; set; }
        public float PercentBaseBonus { get; set; }
        public float FlatBonus        { get; set; }
        public float PercentBonus     { get; set; }

        /// <summary>
        /// Always true, so Stat never skips this modifier, even when every component is zero.
        /// </summary>
        public bool IsModified()
        {
            return true;
        }
    }
}
