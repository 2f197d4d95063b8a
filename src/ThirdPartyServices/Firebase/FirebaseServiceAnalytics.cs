/*
 * Sends Firebase Analytics events, but only after FirebaseService has finished initializing.
 * Before each event it sets the device identifier as a user property. An event with no parameters
 * is logged by name alone. The AddParameter overloads wrap a string, long or double value in a
 * Firebase Parameter.
 */
using System.Collections.Generic;
using Firebase.Analytics;
using UnityEngine;

namespace ThirdPartyServices.Firebase
{
    public class FirebaseServiceAnalytics
    {
        private static string _battleId;
        private static Dictionary<string, object> _eventParams = new Dictionary<string, object>();

        public static void Init()
        {
        }

        private static void SetUserProperties()
        {
            FirebaseAnalytics.SetUserProperty("device_id", SystemInfo.deviceUniqueIdentifier);
        }

        private static void LogEvent(string eventName, List<Parameter> paramaters = null)
        {
            // Events raised before initialization are discarded, not queued.
            if (!FirebaseService.IsInited)
            {
                return;
            }

            // The property is set again on every event, not once per session.
            SetUserProperties();
            // A null list and an empty list are treated alike and use the overload without
            // parameters.
            if (paramaters == null || paramaters.Count == 0)
            {
                FirebaseAnalytics.LogEvent(eventName);
                return;
            }

            FirebaseAnalytics.LogEvent(eventName, paramaters.ToArray());
        }

        private static Parameter AddParameter(string key, string value)
        {
            return new Parameter(key, value);
        }

        private static Parameter AddParameter(string key, long value)
        {
            return new Parameter(key, value);
        }

        private static Parameter AddParameter(string key, double value)
        {
            return new Parameter(key, value);
        }
    }
}
