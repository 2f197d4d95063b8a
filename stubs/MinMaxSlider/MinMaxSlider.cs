// Stand-in for the Min Max Slider asset (namespace Min_Max_Slider): a two-handle range with its labels
// (no slider limits here: the prefab's limits are unknown, so values are kept as set, max never below min).
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Min_Max_Slider
{
    public class MinMaxSlider : MonoBehaviour
    {
        public enum HandleType { Min, Max }

        [SerializeField] private TextMeshProUGUI minText;
        [SerializeField] private TextMeshProUGUI maxText;
        [SerializeField] private bool wholeNumbers;
        [SerializeField] private float minValue;
        [SerializeField] private float maxValue = 100f;

        public UnityEvent<float, float> onValueChanged = new UnityEvent<float, float>();
        public Func<HandleType, float, string> handleTextOverride;

        public void SetValues(float minValue, float maxValue, bool notify = true)
        {
            if (wholeNumbers)
            {
                minValue = Mathf.Round(minValue);
                maxValue = Mathf.Round(maxValue);
            }
            this.minValue = minValue;
            this.maxValue = Mathf.Max(maxValue, minValue);
            UpdateText();
            if (notify) onValueChanged.Invoke(this.minValue, this.maxValue);
        }

        public void UpdateText()
        {
            var min = FormatText(HandleType.Min, minValue);
            var max = FormatText(HandleType.Max, maxValue);
            if (minText != null) minText.text = min;
            if (maxText != null) maxText.text = max;
        }

        private string FormatText(HandleType handle, float value)
            => handleTextOverride != null ? handleTextOverride(handle, value) : value.ToString(wholeNumbers ? "0" : "0.##");
    }
}
