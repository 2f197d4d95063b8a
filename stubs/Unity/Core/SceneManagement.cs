// Stand-in for Unity's UnityEngine.SceneManagement: scenes built from a scene table (name -> builder), loaded on the next frame (the engine is not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        internal int handle;
        internal string name;
        internal int buildIndex;
        internal bool loaded;
        internal readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene : IEquatable<Scene>
    {
        private readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }

        public string name { get { return data?.name ?? ""; } }
        public int buildIndex { get { return data?.buildIndex ?? -1; } }
        public int handle { get { return data?.handle ?? 0; } }
        public bool isLoaded { get { return data != null && data.loaded; } }
        public int rootCount { get { return data == null ? 0 : data.roots.Count(g => !g.destroyed); } }
        public bool IsValid() { return data != null; }
        public GameObject[] GetRootGameObjects() { return data == null ? new GameObject[0] : data.roots.Where(g => !g.destroyed).ToArray(); }
        internal SceneData Data { get { return data; } }

        public bool Equals(Scene other) { return ReferenceEquals(data, other.data); }
        public override bool Equals(object obj) { return obj is Scene s && Equals(s); }
        public override int GetHashCode() { return handle; }
        public static bool operator ==(Scene a, Scene b) { return a.Equals(b); }
        public static bool operator !=(Scene a, Scene b) { return !a.Equals(b); }
    }

    public static class SceneManager
    {
        // Scene name -> builder that creates the scene's root objects and components (filled in by the start).
        public static Dictionary<string, Action> SceneTable { get; set; } = new Dictionary<string, Action>();

        internal static readonly SceneData dontDestroy = new SceneData { handle = -1, name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
        private static readonly List<SceneData> loaded = new List<SceneData>();
        private static SceneData active, building;
        private static int lastHandle;
        private static bool initialized;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static SceneData CreationScene
        {
            get
            {
                if (building != null) return building;
                if (active == null || !active.loaded)
                {
                    active = new SceneData { handle = ++lastHandle, name = "", buildIndex = -1, loaded = true };
                    loaded.Add(active);
                }
                return active;
            }
        }

        internal static IEnumerable<SceneData> LoadedScenes() { return loaded.Concat(new[] { dontDestroy }).ToArray(); }
        internal static IEnumerable<SceneData> AllScenes() { return LoadedScenes(); }

        public static int sceneCount { get { return loaded.Count; } }
        public static int sceneCountInBuildSettings { get { return SceneTable.Count; } }
        public static Scene GetActiveScene() { return new Scene(building != null ? active : CreationScene); }
        public static bool SetActiveScene(Scene scene)
        {
            var d = scene.Data;
            if (d == null || !d.loaded || d == dontDestroy) return false;
            var prev = active;
            active = d;
            if (prev != d) Raise(() => activeSceneChanged?.Invoke(new Scene(prev), scene));
            return true;
        }
        public static Scene GetSceneAt(int index) { return new Scene(loaded[index]); }
        public static Scene GetSceneByName(string name) { return new Scene(loaded.FirstOrDefault(s => s.name == name)); }
        public static Scene GetSceneByBuildIndex(int buildIndex) { return new Scene(loaded.FirstOrDefault(s => s.buildIndex == buildIndex)); }

        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
        public static void LoadScene(int sceneBuildIndex) { LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadSceneAsync(sceneBuildIndex, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            var names = SceneTable.Keys.ToList();
            if (sceneBuildIndex < 0 || sceneBuildIndex >= names.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it is not in the scene table.");
                return null;
            }
            return LoadSceneAsync(names[sceneBuildIndex], mode);
        }

        // Like Unity, the load happens on the next frame; with allowSceneActivation off it waits at progress 0.9.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (sceneName == null || !SceneTable.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the scene table (SceneManager.SceneTable).");
                return null;
            }
            var op = new AsyncOperation();
            Engine.frameStartJobs.Add(() =>
            {
                op.prog = 0.9f;
                if (!op.allowSceneActivation) return false;
                Load(sceneName, mode);
                op.Finish();
                return true;
            });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var d = scene.Data;
            // Unloading the only loaded scene is not refused here, unlike Unity, which rejects it.
            // This stub unloads it, sets active to null, and CreationScene then makes a fresh
            // unnamed scene on the next request.
            if (d == null || !d.loaded || d == dontDestroy) return null;
            var op = new AsyncOperation();
            Engine.frameStartJobs.Add(() =>
            {
                Unload(d);
                if (active == d) active = loaded.FirstOrDefault();
                op.Finish();
                return true;
            });
            return op;
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            bool first = !initialized;
            initialized = true;
            if (first) RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
            if (mode == LoadSceneMode.Single) foreach (var s in loaded.ToArray()) Unload(s);
            var data = new SceneData { handle = ++lastHandle, name = name, buildIndex = SceneTable.Keys.ToList().IndexOf(name), loaded = true };
            loaded.Add(data);
            var prev = active;
            if (mode == LoadSceneMode.Single || active == null || !active.loaded)
            {
                active = data;
                Raise(() => activeSceneChanged?.Invoke(new Scene(prev), new Scene(data)));
            }
            Time.levelLoad = Time.now;
            building = data;
            try { SceneTable[name](); }
            catch (Exception e) { Debug.LogException(e); }
            finally { building = null; }
            Raise(() => sceneLoaded?.Invoke(new Scene(data), mode));
            if (first) RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad);
        }

        private static void Unload(SceneData s)
        {
            foreach (var g in s.roots.ToArray()) Engine.DestroyNow(g);
            s.roots.Clear();
            s.loaded = false;
            loaded.Remove(s);
            Raise(() => sceneUnloaded?.Invoke(new Scene(s)));
        }

        private static void Raise(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        // Unity runs [RuntimeInitializeOnLoadMethod] statics around the first scene load.
        private static void RunInitializers(RuntimeInitializeLoadType when)
        {
            Type[] types;
            try { types = Serial.Own.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (var t in types)
                foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (a == null || m.GetParameters().Length != 0 || m.ContainsGenericParameters) continue;
                    bool before = a.loadType != RuntimeInitializeLoadType.AfterSceneLoad;
                    if (before == (when == RuntimeInitializeLoadType.BeforeSceneLoad)) Engine.Call(null, m, null);
                }
        }

        // A fresh, empty, active scene (the state before any load, and after EngineLoop.Reset).
        internal static void Reset()
        {
            loaded.Clear();
            dontDestroy.roots.Clear();
            active = building = null;
            initialized = false;
        }
    }
}
