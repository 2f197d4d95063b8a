// Stand-in for the Airbridge Unity SDK (AirbridgeUnity, AirbridgeEvent): events are kept in a list and logged.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace AirBridge { }
namespace AirBridgeEngine { }

public class AirbridgeEvent
{
    public AirbridgeEvent(string category) { Category = category; }

    public string Category { get; }
    public string Label { get; private set; }
    public double Value { get; private set; }
    public Dictionary<string, object> CustomAttributes { get; } = new Dictionary<string, object>();

    public void SetLabel(string label) { Label = label; }
    public void SetValue(double value) { Value = value; }
    public void AddCustomAttribute(string key, object value) { CustomAttributes[key] = value; }
}

// Answers go to the named game object's method, as the SDK's native side does through UnitySendMessage.
public static class AirbridgeUnity
{
    /// <summary>
    /// Every UUID fetch answers with this fixed value, while the real SDK gives one generated for
    /// the install.
    /// </summary>
    public const string LocalUUID = "00000000-0000-4000-8000-000000000001";
    public static readonly List<AirbridgeEvent> TrackedEvents = new List<AirbridgeEvent>();
    public static string PushToken { get; private set; }
    private static string deeplinkObject;

    public static void TrackEvent(AirbridgeEvent airbridgeEvent)
    {
        lock (TrackedEvents) TrackedEvents.Add(airbridgeEvent);
        Debug.Log($"[Airbridge] {airbridgeEvent.Category} value={airbridgeEvent.Value} label={airbridgeEvent.Label}");
    }

    public static void FetchAirbridgeGeneratedUUID(string objectName) { Send(objectName, "OnFetchAirbridgeGeneratedUUID", LocalUUID); }

    public static void SetDeeplinkCallback(string objectName) { deeplinkObject = objectName; }

    /// <summary>
    /// Only stores the token, while the real SDK passes it on for tracking.
    /// </summary>
    public static void RegisterPushToken(string token) { PushToken = token; }

    // A deep link opened the app: handed to the object set by SetDeeplinkCallback.
    public static void OpenDeeplink(string url)
    {
        if (deeplinkObject != null) Send(deeplinkObject, "OnTrackingLinkResponse", url);
    }

    private static void Send(string objectName, string method, string argument)
    {
        EngineLoop.Post(() =>
        {
            var target = GameObject.Find(objectName);
            if (target == null) return;
            foreach (var component in target.GetComponents<MonoBehaviour>())
            {
                var m = component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(string) }, null);
                m?.Invoke(component, new object[] { argument });
            }
        });
    }
}
