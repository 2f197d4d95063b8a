using System;
using System.Collections.Generic;
using CombatSystem.Core;
using DG.Tweening;
using UnityEngine;

namespace CombatSystem
{
    /// Gameplay helpers shared by spells, projectiles and units (reached as GameHelper from every CombatSystem namespace).
    public class GameHelper
    {
        protected GameHelper()
        {
        }

        /// The value of a spell's or vfx's extra parameter, or null when it has none of that name.
        public static string GetDataValueByName(string key, IEnumerable<AdditionalKeyValue> datas)
        {
            if (datas == null) return null;
            foreach (var data in datas)
            {
                if (data.label == key) return data.value;
            }
            return null;
        }

        /// Yaw of a direction in degrees (0 along +z, clockwise seen from above).
        public static float Angle(Vector3 direction)
        {
            return Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
        }

        public static Quaternion RotationFromDirection(Vector3 direction)
        {
            return Quaternion.Euler(0, Angle(direction), 0);
        }

        /// Turns an input direction given on screen into a world direction seen from the main camera.
        public static Vector3 ModifyDirectByCurrentView(Vector3 direction)
        {
            var camera = Camera.main;
            if (camera == null) return direction;
            return Quaternion.Euler(0, camera.transform.eulerAngles.y, 0) * direction;
        }

        /// True with the given chance in percent (0..100).
        public static bool Chance(float percent)
        {
            return UnityEngine.Random.value * 100f < percent;
        }

        public static float PsudoRandom()
        {
            return UnityEngine.Random.value;
        }

        /// A random index, each picked in proportion to its weight.
        public static int ChooseRandom(float[] weights)
        {
            float total = 0;
            foreach (var weight in weights) total += weight;
            float point = UnityEngine.Random.value * total;
            for (int i = 0; i < weights.Length; i++)
            {
                if (point < weights[i]) return i;
                point -= weights[i];
            }
            return weights.Length - 1;
        }

        public static Tween DelayAction(float seconds, Action action, bool ignoreTimeScale = false)
        {
            return DOVirtual.DelayedCall(seconds, () => action?.Invoke(), ignoreTimeScale);
        }
    }
}

namespace CombatSystem.Scripts
{
    public class GameHelper : CombatSystem.GameHelper
    {
    }
}

namespace Helper
{
    public class GameHelper : CombatSystem.GameHelper
    {
    }
}
