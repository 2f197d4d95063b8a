// Stand-in for the Firebase Unity SDK (app, analytics, crashlytics, messaging, remote config, main-thread task extension).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavilableMissing, UnavailablePermission, UnavailableUpdating, UnavailableUpdaterequired, UnavailableOther }

    public sealed class FirebaseApp
    {
        /// <summary>
        /// Always gives Available at once, unlike the Firebase SDK, which checks for Google Play
        /// services on Android and may try to fix them.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() { return Task.FromResult(DependencyStatus.Available); }
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        public Parameter(string name, string value) { Name = name; Value = value; }
        public Parameter(string name, long value) { Name = name; Value = value; }
        public Parameter(string name, double value) { Name = name; Value = value; }
        public string Name { get; }
        public object Value { get; }
        public override string ToString() { return Name + "=" + Convert.ToString(Value, CultureInfo.InvariantCulture); }
    }

    // Events go to the console and to LoggedEvents (name and parameters).
    public static class FirebaseAnalytics
    {
        public static readonly List<KeyValuePair<string, Parameter[]>> LoggedEvents = new List<KeyValuePair<string, Parameter[]>>();
        public static readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();
        public static bool CollectionEnabled { get; private set; }

        public static void SetAnalyticsCollectionEnabled(bool enabled) { CollectionEnabled = enabled; }
        public static void SetUserProperty(string name, string property) { lock (UserProperties) UserProperties[name] = property; }
        public static void LogEvent(string name) { LogEvent(name, new Parameter[0]); }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            // CollectionEnabled starts false in this stub, so every event is dropped until
            // SetAnalyticsCollectionEnabled(true) is called, whereas Firebase Analytics collects
            // by default.
            if (!CollectionEnabled) return;
            lock (LoggedEvents) LoggedEvents.Add(new KeyValuePair<string, Parameter[]>(name, parameters));
            Debug.Log("[FirebaseAnalytics] " + name + " " + string.Join(", ", (object[])parameters));
        }
    }
}

namespace Firebase.Crashlytics
{
    public static class Crashlytics
    {
        /// <summary>
        /// Only stores the flag in this stub, while Crashlytics itself uses it to report uncaught
        /// exceptions as fatal.
        /// </summary>
        public static bool ReportUncaughtExceptionsAsFatal { get; set; }
    }
}

namespace Firebase.Messaging
{
    public sealed class FirebaseMessage
    {
        public string From { get; set; } = "";
        public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token) { Token = token; }
        public string Token { get; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
        public FirebaseMessage Message { get; }
    }

    // Each token listener is handed this device's (local) registration token on the engine loop; Deliver plays an incoming push.
    public static class FirebaseMessaging
    {
        public const string LocalToken = "local-test-registration-token";
        private static EventHandler<TokenReceivedEventArgs> tokenReceived;

        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                tokenReceived += value;
                // Every handler added is handed the fixed LocalToken, posted to the engine loop,
                // rather than a registration token issued by the Firebase service.
                EngineLoop.Post(() => value(null, new TokenReceivedEventArgs(LocalToken)));
            }
            remove { tokenReceived -= value; }
        }

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// MessageReceived fires only when Deliver is called, synchronously on the caller's thread,
        /// not on incoming pushes as in the SDK.
        /// </summary>
        public static void Deliver(FirebaseMessage message) { MessageReceived?.Invoke(null, new MessageReceivedEventArgs(message)); }
    }
}

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success, Failure, Pending }

    public sealed class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
    }

    public struct ConfigValue
    {
        private readonly object value;
        internal ConfigValue(object value) { this.value = value; }

        public string StringValue
        {
            get
            {
                if (value == null) return "";
                if (value is bool b) return b ? "true" : "false";
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }

    // The console is Resources/RemoteConfig.json (key -> value; an object or array value is handed on as its json text):
    // a fetch brings the values published there, and activating them puts them over the defaults the game sets.
    public sealed class FirebaseRemoteConfig
    {
        public static FirebaseRemoteConfig DefaultInstance { get; } = new FirebaseRemoteConfig();

        private readonly Dictionary<string, object> defaults = new Dictionary<string, object>();
        private Dictionary<string, object> console;
        private Dictionary<string, object> fetched = new Dictionary<string, object>();
        private Dictionary<string, object> active = new Dictionary<string, object>();
        public ConfigInfo Info { get; } = new ConfigInfo();

        // Publishes a value on the console, as a tester would there (null takes it off); Restore goes back to the file's values.
        public void Publish(string key, object value)
        {
            lock (defaults)
            {
                console ??= ReadConsole();
                if (value == null) console.Remove(key);
                else console[key] = value;
            }
        }

        public void Restore() { lock (defaults) console = ReadConsole(); }

        private static Dictionary<string, object> ReadConsole()
        {
            var file = UnityEngine.Resources.Load<UnityEngine.TextAsset>("RemoteConfig");
            var values = new Dictionary<string, object>();
            if (file == null) return values;
            foreach (var p in Newtonsoft.Json.Linq.JObject.Parse(file.text).Properties())
                values[p.Name] = p.Value is Newtonsoft.Json.Linq.JValue v ? v.Value : p.Value.ToString(Newtonsoft.Json.Formatting.None);
            return values;
        }

        public Task SetDefaultsAsync(IDictionary<string, object> values)
        {
            lock (defaults)
            {
                defaults.Clear();
                foreach (var pair in values) defaults[pair.Key] = pair.Value;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// cacheExpiration is ignored, and the fetch always succeeds from the locally published
        /// values, with no network call or throttling as in Firebase Remote Config.
        /// </summary>
        public Task FetchAsync(TimeSpan cacheExpiration)
        {
            lock (defaults) fetched = new Dictionary<string, object>(console ??= ReadConsole());
            Info.LastFetchStatus = LastFetchStatus.Success;
            return Task.CompletedTask;
        }

        // True when the fetched values differ from the active ones.
        public Task<bool> ActivateAsync()
        {
            lock (defaults)
            {
                bool changed = fetched.Count != active.Count || fetched.Any(p => !active.TryGetValue(p.Key, out var v) || !Equals(v, p.Value));
                active = fetched;
                return Task.FromResult(changed);
            }
        }

        public ConfigValue GetValue(string key)
        {
            lock (defaults) return new ConfigValue(active.TryGetValue(key, out var a) ? a : defaults.TryGetValue(key, out var v) ? v : null);
        }
    }
}

namespace Firebase.Extensions
{
    // Runs the continuation on the engine loop (the game's main thread) once the task has finished.
    public static class TaskExtension
    {
        public static Task ContinueWithOnMainThread(this Task task, Action<Task> continuation)
        {
            var done = new TaskCompletionSource<bool>();
            task.ContinueWith(t => EngineLoop.Post(() =>
            {
                try
                {
                    continuation(t);
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }), TaskScheduler.Default);
            return done.Task;
        }

        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            return ContinueWithOnMainThread((Task)task, t => continuation((Task<T>)t));
        }
    }
}
