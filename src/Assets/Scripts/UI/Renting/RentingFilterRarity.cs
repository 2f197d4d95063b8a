/*
 * Sets up the rarity filter's tables. Index 0 is "All" mapped to 0. The remaining ids run in
 * reverse order of index: index 1 maps to 5 and index 5 maps to 1. The labels line up with the
 * ids.
 */
using System.Collections.Generic;

namespace Game.UI
{
    public class RentingFilterRarity : RentingFilterSelect
    {
        protected override void Init()
        {
            MappingId = new Dictionary<int, int>()
            {
                { 0, 0 },
                { 1, 5 },
                { 2, 4 },
                { 3, 3 },
                { 4, 2 },
                { 5, 1 },
            };
            
            MappingName = new Dictionary<int, string>()
            {
                { 0, "All" },
                { 1, "MEGA" },
                { 2, "SSR+" },
                { 3, "SSR" },
                { 4, "SR" },
                { 5, "S" },
            };
        }
    }
}
