using System.Globalization;
using UnityEngine;

namespace Helper.Math
{
    /// Number helpers: short number text (1.2K, 3.4M), invariant float text and parsing, random picks and angles.
    public static class MathHelper
    {
        private static readonly string[] suffixes = { "", "K", "M", "B", "T" };

        public static string ConvertNumberToText(long number)
        {
            double value = number;
            var index = 0;
            while ((value >= 1000 || value <= -1000) && index < suffixes.Length - 1)
            {
                value /= 1000;
                index++;
            }
            return index == 0 ? number.ToString(CultureInfo.InvariantCulture) : value.ToString("0.#", CultureInfo.InvariantCulture) + suffixes[index];
        }

        public static string ConvertFloat(float value) => value.ToString(CultureInfo.InvariantCulture);

        public static double ParseDouble(string text)
        {
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value)) return value;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) ? value : 0;
        }

        public static float Random(float min, float max) => UnityEngine.Random.Range(min, max);

        /// True with the given chance in percent (0..100).
        public static bool Chance(float percent) => UnityEngine.Random.value * 100f < percent;

        /// Signed angle in degrees from a to b around the up axis.
        public static float CalculateAngleOf2Vector(Vector3 a, Vector3 b) => Vector3.SignedAngle(a, b, Vector3.up);
    }
}
