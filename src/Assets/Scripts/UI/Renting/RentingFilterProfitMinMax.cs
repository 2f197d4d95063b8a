/*
 * Profit range filter; it labels each handle with its raw value plus a percent sign, such as
 * "30%".
 */
using Min_Max_Slider;

namespace Game.UI
{
    public class RentingFilterProfitMinMax : RentingFilterMinMax
    {
        protected override string OnChange(MinMaxSlider.HandleType handle, float value)
        {
            return $"{value}%";
        }
    }
}
