/*
 * Equipment set bonus: set data with stat and value strings, plus stat lists for the two-, four-
 * and six-piece tiers.
 */
using System.Collections.Generic;

namespace CombatSystem.Core
{
    public interface IEquipmentSet
    {
        IEquipmentSetData Data { get; set; }

        /// <summary>
        /// UpgradeStats returns a pair of an int and a stat list for a given set count.
        /// </summary>
        List<UpStatFLoat> Upgrade2Stats { get; set; }

        List<UpStatFLoat> Upgrade4Stats { get; set; }
        List<UpStatFLoat> Upgrade6Stats { get; set; }

        (int, List<UpStatFLoat>) UpgradeStats(int set);

    }

    public interface IEquipmentSetData
    {
        int CollectionID { get; set; }
        string Name { get; set; }
        int ID { get; set; }
        /// <summary>
        /// Stats and tier values are held as strings.
        /// </summary>
        string Stats { get; set; }
        string Set2Value { get; set; }
        string Set4Value { get; set; }
        string Set6Value { get; set; }
    }
}
