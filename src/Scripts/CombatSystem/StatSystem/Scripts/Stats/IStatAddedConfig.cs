/*
 * Links an added-stat config to a base stat ID, picks which stat component it targets through
 * StatAddedMethod, and sets rounding and display format.
 */
using UnityEngine;

namespace CombatSystem.Core
{
    /// <summary>
    /// After PercentBaseBonus = 1 the members count up implicitly, so BaseBonus is 2 and
    /// PercentBonus is 5.
    /// </summary>
    public enum StatAddedMethod
    {
        Undefined = 0,
        PercentBaseBonus = 1,
        BaseBonus,
        BaseValue,
        FlatBonus,
        PercentBonus

    }
    public interface IStatAddedConfig
    {
        int ID { get; set; }

        int BaseStatID { get; set; }
        string DisplayName { get; set; }

        string CodeName { get; set; }
        StatAddedMethod AddMethod { get; set; }
        bool UseRound { get; set; }
        StatValueFormat ValueFormat { get; }
    }
}
