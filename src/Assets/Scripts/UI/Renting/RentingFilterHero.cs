/*
 * Sets up the hero filter's tables. Checkbox index 0 is the "All" entry mapped to id 0. Indexes 1
 * to 5 map to the hero ids that RentingFilterSelect reports, and to the labels shown on the
 * checkboxes.
 */
using System.Collections.Generic;

namespace Game.UI
{
    public class RentingFilterHero : RentingFilterSelect
    {
        protected override void Init()
        {
            MappingId = new Dictionary<int, int>()
            {
                { 0, 0 },
                { 1, 111001 },
                { 2, 112001 },
                { 3, 113001 },
                { 4, 114001 },
                { 5, 115001 },
            };
            
            MappingName = new Dictionary<int, string>()
            {
                { 0, "All" },
                { 1, "Fox" },
                { 2, "Luna" },
                { 3, "Ly" },
                { 4, "Buferno" },
                { 5, "Buck" },
            };
        }
    }
}
