/*
 * Lease-time slider filter. The slider moves over positions 1 to 4, while the filter data stores
 * day counts. _mapping turns position 1 into 1 day, 2 into 7, 3 into 14 and 4 into 28. The
 * slider's label, SetValues and GetValues all convert through this table.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Model;
using Min_Max_Slider;

namespace Game.UI
{
    public class RentingFilterLeaseTime : RentingFilterMinMax
    {
        private readonly Dictionary<int, int> _mapping;

        public RentingFilterLeaseTime()
        {
            _mapping = new Dictionary<int, int>()
            {
                {1, 1},
                {2, 7},
                {3, 14},
                {4, 28},
            };
        }

        #region Override
        
        /// <summary>
        /// Position 3 shows "14 days" and position 1 shows "1 day". A position outside the table
        /// shows "Invalid value".
        /// </summary>
        protected override string OnChange(MinMaxSlider.HandleType handle, float value)
        {
            if (_mapping.ContainsKey((int)value))
            {
                var v = _mapping[(int)value];
                return $"{v} {(v > 1 ? "days" : "day")}";
            }
            return "Invalid value";
        }

        public override void SetValues(ModelRentingFilterMinMax values)
        {
            // Finds the position from the day count. For example, Max = 14 becomes 3. A day count
            // with no entry yields 0, the default key. This rewrites Min and Max on the passed
            // values object before the base class hands them to the slider.
            values.Min = _mapping.FirstOrDefault(x => x.Value == values.Min).Key;
            values.Max = _mapping.FirstOrDefault(x => x.Value == values.Max).Key;
            base.SetValues(values);
        }

        public override ModelRentingFilterMinMax GetValues()
        {
            // Converts the stored positions back to day counts, so positions 2 and 4 give Min 7
            // and Max 28.
            return new ModelRentingFilterMinMax()
            {
                Min = _mapping[(int)_minValue],
                Max = _mapping[(int)_maxValue],
            };
        }
        #endregion
    }
}
