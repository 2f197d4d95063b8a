using System;
using UnityEngine;

/// The game's log front: every message goes to Unity's console; SentryDebugLog marks what would be sent to Sentry.
public static class Logger
{
    public static void Log(string message) => Debug.Log(message);

    public static void LogWarning(string message) => Debug.LogWarning(message);

    public static void LogError(string message, UnityEngine.Object context = null) => Debug.LogError(message, context);

    public static void LogException(Exception exception, UnityEngine.Object context = null) => Debug.LogException(exception, context);

    public static void SentryDebugLog(string message) => Debug.Log("[Sentry] " + message);
}
