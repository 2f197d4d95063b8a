/*
 * Converts a float array into a Vector3, filling x, y and z from its first three entries.
 */
using UnityEngine;

namespace Helper
{
    public static class ArrayDataHelper
    {
        public static Vector3 GetVector3(this float[] array)
        {
            if (array == null || array.Length == 0)
                return Vector3.zero;

            var vector = Vector3.zero;

            // Missing axes stay at zero and entries past the third are ignored. For example, [1,2]
            // gives (1,2,0).
            for (var index = 0; index < array.Length; index++)
                if (index == 0)
                    vector.x = array[index];
                else if (index == 1)
                    vector.y = array[index];
                else if (index == 2)
                    vector.z = array[index];

            return vector;
        }
    }
}
