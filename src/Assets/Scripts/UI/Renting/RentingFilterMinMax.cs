/*
 * Base for filters that use a two-handle slider. While the filter is enabled, it hooks the
 * slider's handle-label override. That override records the handle's current value as min or max
 * and asks the subclass for the label text. GetValues later reports those recorded values, so the
 * data only follows the slider through that hook.
 */
using Game.Model;
using Min_Max_Slider;
using UnityEngine;

namespace Game.UI
{
    public abstract class RentingFilterMinMax : MonoBehaviour
    {
        [SerializeField] private MinMaxSlider minMaxSlider;
        
        protected float _minValue;
        protected float _maxValue;
        
        #region Unity

        private void OnEnable()
        {
            // The override is set before UpdateText, so the refreshed labels go through
            // HandleTextOverride.
            minMaxSlider.handleTextOverride = HandleTextOverride;
            minMaxSlider.UpdateText();
        }

        private void OnDisable()
        {
            minMaxSlider.handleTextOverride = null;
        }
        #endregion

        /// <summary>
        /// The only place _minValue and _maxValue change. If the slider never calls this, GetValues
        /// returns zeros.
        /// </summary>
        private string HandleTextOverride(MinMaxSlider.HandleType handle, float value)
        {
            if (handle == MinMaxSlider.HandleType.Min)
            {
                _minValue = value;
            }
            else if (handle == MinMaxSlider.HandleType.Max)
            {
                _maxValue = value;
            }
            return OnChange(handle, value);
        }

        protected abstract string OnChange(MinMaxSlider.HandleType handle, float value);

        public virtual void SetValues(ModelRentingFilterMinMax values)
        {
            // The third argument is passed as true. Subclasses may convert values before calling
            // this.
            minMaxSlider.SetValues(values.Min, values.Max, true);
        }

        /// <summary>
        /// Truncates the recorded floats, so 12.7 gives 12.
        /// </summary>
        public virtual ModelRentingFilterMinMax GetValues()
        {
            return new ModelRentingFilterMinMax()
            {
                Min = (int)_minValue,
                Max = (int)_maxValue,
            };
        }
    }
}
