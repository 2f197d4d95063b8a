/*
 * Starts Firebase only once its dependencies report available, then turns on analytics collection,
 * hooks the push-messaging events and makes Crashlytics report uncaught exceptions as fatal.
 * IsInited becomes true only on that path, and the analytics logger checks it before sending
 * anything. Each registration token Firebase hands over is passed on to AirBridge for push
 * registration.
 */
using System;
using AirBridgeEngine;
using Cysharp.Threading.Tasks;
using Firebase;
using Firebase.Analytics;
using Firebase.Crashlytics;
using Firebase.Messaging;
using UnityEngine;

namespace ThirdPartyServices.Firebase
{
    public class FirebaseService
    {
        public static bool IsInited { get; private set; }

        public static async UniTask Init()
        {
            // If the status is anything but Available, no handler is attached and IsInited stays
            // false, so later analytics calls are dropped.
            var dependencyStatus = await FirebaseApp.CheckAndFixDependenciesAsync().AsUniTask();
            if (dependencyStatus == DependencyStatus.Available)
            {
                FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
                FirebaseServiceAnalytics.Init();
                FirebaseMessaging.TokenReceived += OnTokenReceived;
                FirebaseMessaging.MessageReceived += OnMessageReceived;
                Crashlytics.ReportUncaughtExceptionsAsFatal = true;
                IsInited = true;
            }
        }

        private static void OnTokenReceived(object sender, TokenReceivedEventArgs token)
        {
            Debug.Log("Received Registration Token: " + token.Token);

            // Forwarded on every token event, including refreshed tokens.
            AirBridgeInstance.RegisterPushToken(token.Token);
        }

        private static void OnMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            Debug.Log("Received a new message from: " + e.Message.From);

            e.Message.Data.ContainsKey("airbridge-uninstall-tracking");
        }
    }
}
