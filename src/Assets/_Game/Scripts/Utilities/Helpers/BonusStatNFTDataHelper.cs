/*
 * Turns a list of bonus-stat records into stat modifiers, one per record, in the same order.
 */
using System.Collections.Generic;
using CombatSystem.Content;
using UnityEngine;

namespace Helper
{
    public static class BonusStatNFTDataHelper
    {
        private static ContentManager content => ContentManager.Instance;

        public static List<StatModifier> GetBonusStatRowDataModel(List<NftBonusStatDataModel> listBonusStat)
        {
            var result = new List<StatModifier>();
            for (int i = 0; i < listBonusStat.Count; i++)
            {
                var statData = listBonusStat[i];
                // Each modifier takes the record's id and puts its value in the last constructor
                // argument, with the four arguments before it set to zero.
                result.Add(new StatModifier(statData.id, 0f, 0f, 0f, 0f, statData.value));
            }

            return result;
        }
    }
}
