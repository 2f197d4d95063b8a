/*
 * Keeps an equipment set's data plus three stat-bonus lists for the 2-, 4- and 6-piece tiers. All
 * three are parsed once in the constructor from the shared Stats string, each paired with that
 * tier's value string.
 */
using CombatSystem.Content;
using CombatSystem.Content.ModuleContent;
using System.Collections.Generic;
using UnityEngine;

namespace CombatSystem.Core
{
    public class EquipmentSet : IEquipmentSet
    {
        public IEquipmentSetData Data { get; set; }
        public List<UpStatFLoat> Upgrade2Stats { get; set; }
        public List<UpStatFLoat> Upgrade4Stats { get; set; }
        public List<UpStatFLoat> Upgrade6Stats { get; set; }
        public EquipmentSet(IEquipmentSetData data)
        {
            this.Data = data;
            Upgrade2Stats = Helper.GameDataHelper.GetStatByString(data.Stats, data.Set2Value);
            Upgrade4Stats = Helper.GameDataHelper.GetStatByString(data.Stats, data.Set4Value);
            Upgrade6Stats = Helper.GameDataHelper.GetStatByString(data.Stats, data.Set6Value);
        }
        /// <summary>
        /// Picks the highest tier reached whose list is not empty. With set 5, tier 6 is skipped,
        /// and (4, Upgrade4Stats) is returned if that list has entries, otherwise (2,
        /// Upgrade2Stats). Below 2, or when every reached tier is empty, the result is (0, a new
        /// empty list). Tier lists are returned by reference, so callers that edit them change this
        /// set.
        /// </summary>
        public (int, List<UpStatFLoat>) UpgradeStats(int set)
        {

            if (set >= 6 && Upgrade6Stats.Count > 0)
            {
                return (6, Upgrade6Stats);
            }
            if (set >= 4 && Upgrade4Stats.Count > 0)
            {
                return (4, Upgrade4Stats);

            }
            if (set >= 2 && Upgrade2Stats.Count > 0)
            {
                return (2, Upgrade2Stats);
            }
            return (0, new List<UpStatFLoat>());
        }
    }
}
