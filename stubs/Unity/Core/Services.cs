// Stand-in for Unity's runtime services: Application, SystemInfo, Screen, Input, QualitySettings, PlayerPrefs, JsonUtility, Resources, TextAsset, Debug, GUI, Gizmos (the engine is not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>
        /// Version, platform (Android), product and company names, identifier and the editor and
        /// mobile flags are fixed values here, not taken from the build settings and device as
        /// Unity does.
        /// </summary>
        public static string version { get { return "1.0.0"; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string productName { get { return "Game"; } }
        public static string companyName { get { return "Studio"; } }
        public static string identifier { get { return "com.studio.game"; } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isFocused { get; private set; } = true;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string absoluteURL { get; private set; } = "";

        /// <summary>
        /// Unlike Unity's per-platform data folders, these are folders under the current working
        /// directory, created on first access.
        /// </summary>
        public static string persistentDataPath { get { return Folder("PersistentData"); } }
        public static string temporaryCachePath { get { return Folder("TemporaryCache"); } }
        public static string dataPath { get { return Resources.RootDir != null ? Path.GetDirectoryName(Resources.RootDir) : Directory.GetCurrentDirectory(); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        internal static string Folder(string name)
        {
            var p = Path.Combine(Directory.GetCurrentDirectory(), name);
            Directory.CreateDirectory(p);
            return p;
        }

        public static event Action<string> deepLinkActivated;
        public static event Action quitting;
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Only logs the address; Unity opens it with the system's handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        public static void Quit() { Quit(0); }
        /// <summary>
        /// Logs, sends OnApplicationQuit and raises quitting, but the process keeps running,
        /// whereas Unity's player shuts down.
        /// </summary>
        public static void Quit(int exitCode)
        {
            Debug.Log("Application.Quit(" + exitCode + ")");
            Engine.Broadcast("OnApplicationQuit", null);
            try { quitting?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
        }

        // Not in Unity: what the OS would do. Opens the app through a deep link, pauses/resumes it, moves focus.
        public static void SimulateDeepLink(string url)
        {
            absoluteURL = url ?? "";
            deepLinkActivated?.Invoke(absoluteURL);
        }
        public static void SimulatePause(bool paused) { Engine.Broadcast("OnApplicationPause", paused); }
        public static void SimulateFocus(bool focus) { isFocused = focus; Engine.Broadcast("OnApplicationFocus", focus); }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var h = logMessageReceived;
            if (h == null) return;
            try { h(condition, stackTrace, type); } catch (Exception) { }
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                using (var sha = SHA1.Create())
                    return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName)).Select(b => b.ToString("x2")));
            }
        }
        /// <summary>
        /// Model name and memory size (4096 MB) are fixed here; Unity reports the device's own.
        /// </summary>
        public static string deviceModel { get { return "PC"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
        public static int systemMemorySize { get { return 4096; } }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1080x1920 portrait screen at 320 dpi, with a safe area covering all of it,
        /// whatever the real display; Unity reports the actual screen.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static float dpi { get { return 320f; } }
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    // Nobody presses anything here; tests may press keys, buttons and touches with the Set* methods (not in Unity).
    public static class Input
    {
        private static readonly HashSet<int> held = new HashSet<int>(), down = new HashSet<int>(), up = new HashSet<int>();
        private static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static bool touchSupported { get { return true; } }
        public static int touchCount { get { return touchList.Length; } }
        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
        public static Touch GetTouch(int index) { return touchList[index]; }
        /// <summary>
        /// Axes always read zero here; Unity reads the axes set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }

        public static bool GetMouseButton(int button) { return held.Contains((int)KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return down.Contains((int)KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains((int)KeyCode.Mouse0 + button); }
        public static bool GetKey(KeyCode key) { return held.Contains((int)key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains((int)key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains((int)key); }

        public static void SetKey(KeyCode key, bool pressed)
        {
            int k = (int)key;
            if (pressed && held.Add(k)) down.Add(k);
            else if (!pressed && held.Remove(k)) up.Add(k);
        }
        public static void SetMouseButton(int button, bool pressed) { SetKey((KeyCode)((int)KeyCode.Mouse0 + button), pressed); }
        public static void SetTouches(params Touch[] value) { touchList = value ?? new Touch[0]; }

        internal static void EndFrame() { down.Clear(); up.Clear(); }
        internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); touchList = new Touch[0]; mousePosition = default(Vector3); }
    }

    /// <summary>
    /// Kept in PlayerPrefs/PlayerPrefs.json under the working directory and written to disk on
    /// every set, delete or DeleteAll, whereas Unity uses the platform's own store and writes it on
    /// Save or on quit.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly object gate = new object();
        private static Dictionary<string, object> values;

        private static string FilePath { get { return Path.Combine(Application.Folder("PlayerPrefs"), "PlayerPrefs.json"); } }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath))
                        foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                        {
                            var v = p.Value;
                            values[p.Name] = v.Type == JTokenType.Integer ? (object)v.Value<int>() : v.Type == JTokenType.Float ? (object)v.Value<float>() : v.ToString();
                        }
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs file could not be read: " + e.Message); }
                return values;
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (gate) return Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        }
        private static void Set(string key, object value)
        {
            lock (gate) { Values[key] = value; Save(); }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static bool HasKey(string key) { lock (gate) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (gate) { if (Values.Remove(key)) Save(); } }
        public static void DeleteAll() { lock (gate) { Values.Clear(); Save(); } }
        public static void Save()
        {
            lock (gate)
            {
                if (values == null) return;
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, UnityJsonContract.Settings);
        }
        public static T FromJson<T>(string json) { var o = FromJson(json, typeof(T)); return o == null ? default(T) : (T)o; }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (type.IsAbstract || type.IsInterface || typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + "'.");
            return JsonConvert.DeserializeObject(json, type, UnityJsonContract.Settings);
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, UnityJsonContract.Settings);
        }
    }

    public class TextAsset : Object
    {
        private string textValue;
        private byte[] data;
        private readonly string file;

        public TextAsset() : this("") { }
        public TextAsset(string text) { textValue = text ?? ""; }
        internal TextAsset(string file, bool fromFile) { this.file = file; }

        public string text { get { return textValue ??= File.ReadAllText(file); } }
        public byte[] bytes { get { return data ??= file != null ? File.ReadAllBytes(file) : Encoding.UTF8.GetBytes(textValue); } }
        public long dataSize { get { return bytes.LongLength; } }
        public override string ToString() { return text; }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;
        public Object asset { get { return loaded; } }
    }

    // Reads the repository's Resources/ folder (found next to Program.csproj, or PROGRAM_RESOURCES).
    public static class Resources
    {
        private static bool searched;
        private static string root;
        private static Dictionary<string, List<string>> byPath, byName;
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        private static readonly Dictionary<Type, ScriptableObject> blankAssets = new Dictionary<Type, ScriptableObject>();

        internal static string RootDir
        {
            get
            {
                if (searched) return root;
                searched = true;
                var env = Environment.GetEnvironmentVariable("PROGRAM_RESOURCES");
                if (!string.IsNullOrEmpty(env)) return root = Path.GetFullPath(env);
                foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                        if (File.Exists(Path.Combine(d.FullName, "Program.csproj"))) return root = Path.Combine(d.FullName, "Resources");
                Debug.LogWarning("Resources folder not found (no Program.csproj above the working directory); Resources.Load finds nothing.");
                return null;
            }
        }

        private static void Index()
        {
            if (byPath != null) return;
            byPath = new Dictionary<string, List<string>>();
            byName = new Dictionary<string, List<string>>();
            if (RootDir == null || !Directory.Exists(RootDir)) return;
            foreach (var f in Directory.GetFiles(RootDir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (f.EndsWith(".meta")) continue;
                var rel = Path.GetRelativePath(RootDir, f).Replace('\\', '/');
                var key = Key(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length));
                Add(byPath, key, f);
                Add(byName, Path.GetFileNameWithoutExtension(f).ToLowerInvariant(), f);
            }
        }
        private static void Add(Dictionary<string, List<string>> d, string k, string v) { if (!d.TryGetValue(k, out var l)) d[k] = l = new List<string>(); l.Add(v); }
        private static string Key(string path) { return path.Replace('\\', '/').Trim().Trim('/').ToLowerInvariant(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null || systemTypeInstance == null) return null;
            Index();
            var key = Key(path);
            var type = systemTypeInstance;
            var ck = key + "|" + type.FullName;
            if (cache.TryGetValue(ck, out var hit) && hit) return hit;
            byPath.TryGetValue(key, out var files);
            var json = files?.FirstOrDefault(f => f.EndsWith(".json", StringComparison.OrdinalIgnoreCase));
            var any = files?.FirstOrDefault();
            var leaf = Path.GetFileName(key);
            Object result = null;
            if (byPath.TryGetValue(key + ".prefab", out var prefab)) result = PrefabLoader.Load(prefab[0], type); else
            if (type == typeof(TextAsset)) result = any == null ? null : new TextAsset(any, true) { name = leaf };
            else if (typeof(ScriptableObject).IsAssignableFrom(type)) result = json == null ? null : LoadAsset(json, type);
            else if (type == typeof(Object))
            {
                if (json != null && TypeHint(json) != null) result = LoadAsset(json, type);
                else if (any != null) result = new TextAsset(any, true) { name = leaf };
            }
            else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (any != null && !type.IsAbstract)
                {
                    var g = new GameObject(leaf) { blankDepth = 1 };
                    g.sceneData?.roots.Remove(g);
                    g.sceneData = null;
                    g.isAsset = true;
                    result = type == typeof(GameObject) ? (Object)g : g.GetComponent(type) ?? g.AddComponent(type);
                }
            }
            else result = Serial.Placeholder(type == typeof(Texture) ? typeof(Texture2D) : type, leaf); // an image imports as a Texture2D
            if (result != null && !type.IsInstanceOfType(result)) result = null;
            if (result != null) cache[ck] = result;
            return result;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Index();
            var prefix = Key(path);
            var list = new List<T>();
            foreach (var k in byPath.Keys.ToArray())
                if (prefix.Length == 0 || k == prefix || k.StartsWith(prefix + "/"))
                    if (Load(k, typeof(T)) is T t) list.Add(t);
            return list.ToArray();
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var req = new ResourceRequest();
            Engine.frameStartJobs.Add(() => { req.loaded = Load(path, type); req.Finish(); return true; });
            return req;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var k in cache.Where(kv => ReferenceEquals(kv.Value, assetToUnload)).Select(kv => kv.Key).ToArray()) cache.Remove(k);
        }
        /// <summary>
        /// Nothing is unloaded here; the operation just completes at the next frame start, whereas
        /// Unity frees assets no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            Engine.frameStartJobs.Add(() => { op.Finish(); return true; });
            return op;
        }

        // The asset a ScriptableObject-typed field gets: Resources/**/<TypeName>.json, else one blank instance per type.
        internal static ScriptableObject AssetFor(Type type)
        {
            if (type.IsAbstract) return null;
            Index();
            if (byName.TryGetValue(type.Name.ToLowerInvariant(), out var files))
            {
                var json = files.FirstOrDefault(f => f.EndsWith(".json", StringComparison.OrdinalIgnoreCase));
                if (json != null && LoadAsset(json, type) is ScriptableObject so) return so;
            }
            if (!blankAssets.TryGetValue(type, out var blank) || !blank)
            {
                blank = ScriptableObject.Create(type, s => { blankAssets[type] = s; s.name = type.Name; });
                blankAssets[type] = blank;
            }
            return blank;
        }

        private static string TypeHint(string file)
        {
            try
            {
                using (var reader = new JsonTextReader(new StreamReader(file)))
                    return JToken.ReadFrom(reader) is JObject o ? (string)o["$type"] : null;
            }
            catch (Exception) { return null; }
        }

        // One instance per file: constructed, filled from the json (its "$type" may name a subclass), then Awake/OnEnable.
        private static Object LoadAsset(string file, Type requested)
        {
            var ck = "file:" + file;
            if (cache.TryGetValue(ck, out var hit) && hit) return requested.IsInstanceOfType(hit) ? hit : null;
            JObject data;
            try { data = JObject.Parse(File.ReadAllText(file)); }
            catch (Exception e) { Debug.LogError("Resources: cannot read '" + file + "': " + e.Message); return null; }
            var type = requested;
            var hint = (string)data["$type"];
            data.Remove("$type");
            if (hint != null)
            {
                var t = Serial.Own.GetType(hint) ?? Serial.Own.GetTypes().FirstOrDefault(x => x.Name == hint || x.FullName == hint);
                if (t != null && requested.IsAssignableFrom(t)) type = t;
            }
            if (!typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;
            return ScriptableObject.Create(type, so =>
            {
                so.name = Path.GetFileNameWithoutExtension(file);
                cache[ck] = so;
                try { JsonSerializer.Create(UnityJsonContract.Settings).Populate(data.CreateReader(), so); PrefabLoader.Link(data, so); }
                catch (Exception e) { Debug.LogError("Resources: '" + file + "' does not fit " + type.Name + ": " + e.Message); }
            });
        }

        internal static void Clear()
        {
            foreach (var o in cache.Values.Concat(blankAssets.Values).Distinct().ToArray()) Engine.DestroyNow(o);
            cache.Clear();
            blankAssets.Clear();
        }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        void Log(object message);
        void Log(LogType logType, object message);
        void LogException(Exception exception);
    }

    public static class Debug
    {
        private sealed class UnityLogger : ILogger
        {
            public bool logEnabled { get; set; } = true;
            public void Log(object message) { Write(LogType.Log, message); }
            public void Log(LogType logType, object message) { Write(logType, message); }
            public void LogException(Exception exception) { Write(LogType.Exception, exception); }
        }

        public static ILogger unityLogger { get; } = new UnityLogger();
        /// <summary>
        /// Always true here; Unity gives true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// The context object is ignored by every overload that takes one; in Unity it links the
        /// message to that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        /// <summary>
        /// Both draw nothing here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true) { }

        private static void Write(LogType type, object message)
        {
            if (!unityLogger.logEnabled) return;
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? "[Log] " : type == LogType.Warning ? "[Warning] " : "[Error] ";
            Console.WriteLine(prefix + text);
            Application.RaiseLog(message is Exception e ? e.GetType().Name + ": " + e.Message : text, message is Exception ex ? ex.StackTrace ?? "" : "", type);
        }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public bool richText { get; set; }
        public bool wordWrap { get; set; }
    }

    // Immediate-mode GUI draws nothing here.
    public static class GUI
    {
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public static class GUIUtility
    {
        /// <summary>
        /// A plain stored string here; Unity reads and writes the system clipboard.
        /// </summary>
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Gizmo calls draw nothing here; Unity draws them in the Scene view.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
