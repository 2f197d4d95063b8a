// Stand-in for Unity's object model: UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Object
    {
        private static int lastId;
        private int id = System.Threading.Interlocked.Increment(ref lastId);
        private string objName = "";
        internal bool destroyed;

        public string name { get { return GetName(); } set { SetName(value); } }
        public HideFlags hideFlags { get; set; }
        internal virtual string GetName() { return objName; }
        internal virtual void SetName(string value) { objName = value ?? ""; }
        public int GetInstanceID() { return id; }

        internal Object CloneShallow()
        {
            var o = (Object)MemberwiseClone();
            o.id = System.Threading.Interlocked.Increment(ref lastId);
            o.destroyed = false;
            return o;
        }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, true, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Instantiate(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, null, false, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Instantiate(original, parent, false, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, true, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Instantiate(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Instantiate(original, null, false, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Instantiate(original, parent, false, position, rotation); }

        public static void Destroy(Object obj, float t = 0f) { Engine.DestroyLater(obj, t); }
        /// <summary>
        /// The allowDestroyingAssets argument is ignored, so this stub destroys the object either
        /// way, unlike Unity, which refuses to destroy an asset unless that argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(g)) return;
            if (g.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            g.MoveToScene(SceneManager.dontDestroy);
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectOfType<T>(false); }
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            foreach (var o in Engine.Find(typeof(T), includeInactive)) return (T)o;
            return null;
        }
        public static Object FindObjectOfType(Type type) { foreach (var o in Engine.Find(type, false)) return o; return null; }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var list = new List<T>();
            foreach (var o in Engine.Find(typeof(T), includeInactive)) list.Add((T)o);
            return list.ToArray();
        }
        public static T FindAnyObjectByType<T>() where T : Object { return FindObjectOfType<T>(false); }
        public static T FindFirstObjectByType<T>() where T : Object { return FindObjectOfType<T>(false); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal readonly Transform tr;
        internal bool selfActive = true, destroying, isAsset;
        internal SceneData sceneData;
        internal int blankDepth;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            Engine.EnsureContext();
            this.name = name;
            // Every GameObject here gets a RectTransform as its transform, whereas Unity gives a
            // plain Transform to objects created from code, so a test such as transform is
            // RectTransform is true in this stub.
            tr = new RectTransform();
            tr.go = this;
            comps.Add(tr);
            sceneData = SceneManager.CreationScene;
            sceneData.roots.Add(this);
            Engine.objects.Add(this);
            if (components != null) foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!selfActive || destroyed) return false;
                var p = tr.parentTr;
                return p == null ? !isAsset : p.go.activeInHierarchy;
            }
        }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public Scene scene { get { var r = tr.root.go; return r.isAsset ? default(Scene) : new Scene(r.sceneData); } }
        /// <summary>
        /// This stub only compares strings, so an undefined tag just gives false, unlike Unity,
        /// which reports that the tag is not defined.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (selfActive == value || destroyed) return;
            bool was = activeInHierarchy;
            selfActive = value;
            if (was != activeInHierarchy) Engine.SyncTree(this);
        }

        internal void MoveToScene(SceneData target)
        {
            if (sceneData == target) return;
            sceneData?.roots.Remove(this);
            sceneData = target;
            target.roots.Add(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (destroyed || type == null) return null;
            if (typeof(Transform).IsAssignableFrom(type)) return tr;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent failed: '" + type.Name + "' is abstract or not a Component.");
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && !rt.IsAbstract && GetComponent(rt) == null) AddComponent(rt);
            // No DisallowMultipleComponent check is made, so a second instance of such a type is
            // added, unlike Unity, which logs an error and returns null.
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            Attach(c);
            Serial.FillComponent(c);
            Engine.Sync(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            comps.Add(c);
            Engine.Register(c);
        }

        public T GetComponent<T>()
        {
            foreach (var c in comps) if (c is T r) return r;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in comps) if (c.GetType().Name == type) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }
        public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }
        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in comps) if (c is T r) results.Add(r);
        }
        public Component[] GetComponents(Type type)
        {
            var l = new List<Component>();
            foreach (var c in comps) if (type.IsInstanceOfType(c)) l.Add(c);
            return l.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var g in Walk(includeInactive)) { var c = g.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            foreach (var g in Walk(includeInactive)) { var c = g.GetComponent(type); if (c != null) return c; }
            return null;
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            foreach (var g in Walk(includeInactive)) foreach (var c in g.comps) if (c is T r) results.Add(r);
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var l = new List<Component>();
            foreach (var g in Walk(includeInactive)) l.AddRange(g.GetComponents(type));
            return l.ToArray();
        }
        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = tr; t != null; t = t.parentTr)
                if (includeInactive || t.go.activeInHierarchy) { var c = t.go.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }
        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            for (var t = tr; t != null; t = t.parentTr)
                if (includeInactive || t.go.activeInHierarchy) { var c = t.go.GetComponent(type); if (c != null) return c; }
            return null;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            for (var t = tr; t != null; t = t.parentTr)
                if (includeInactive || t.go.activeInHierarchy) foreach (var c in t.go.comps) if (c is T r) l.Add(r);
            return l.ToArray();
        }

        // Depth-first over this object and its children. Unity's rule: the object itself is always searched, its children
        // while active (inactive branches are skipped unless asked for).
        internal IEnumerable<GameObject> Walk(bool includeInactive)
        {
            yield return this;
            foreach (var child in tr.children.ToArray())
                if (includeInactive || child.go.activeInHierarchy)
                    foreach (var g in child.go.Walk(includeInactive)) yield return g;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in comps.ToArray())
            {
                if (!(c is MonoBehaviour)) continue;
                var m = Engine.FindMethod(c.GetType(), methodName, 1) ?? Engine.FindMethod(c.GetType(), methodName, 0);
                if (m == null) continue;
                received = true;
                Engine.Call(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                var path = name.TrimStart('/');
                int cut = path.IndexOf('/');
                string first = cut < 0 ? path : path.Substring(0, cut);
                foreach (var s in SceneManager.LoadedScenes())
                    foreach (var r in s.roots.ToArray())
                    {
                        if (r.name != first || !r.activeInHierarchy) continue;
                        var t = cut < 0 ? r.tr : r.tr.Find(path.Substring(cut + 1));
                        if (t != null && t.go.activeInHierarchy) return t.go;
                    }
                return null;
            }
            foreach (var g in Engine.LiveObjects()) if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var g in Engine.LiveObjects()) if (g.tag == tag && g.activeInHierarchy) return g;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var l = new List<GameObject>();
            foreach (var g in Engine.LiveObjects()) if (g.tag == tag && g.activeInHierarchy) l.Add(g);
            return l.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, onEnabled, started, startQueued, destroying;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go?.tr; } }
        public string tag { get { return go?.tag; } set { go.tag = value; } }
        internal override string GetName() { return go != null ? go.name : base.GetName(); }
        internal override void SetName(string value) { if (go != null) go.name = value; else base.SetName(value); }
        public bool CompareTag(string t) { return go != null && go.tag == t; }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return go.TryGetComponent(out component); }
        public bool TryGetComponent(Type type, out Component component) { return go.TryGetComponent(type, out component); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { go.GetComponents(results); }
        public Component[] GetComponents(Type type) { return go.GetComponents(type); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { return go.GetComponentInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(List<T> results) { go.GetComponentsInChildren(false, results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { go.GetComponentsInChildren(includeInactive, results); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return go.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive) { return go.GetComponentInParent<T>(includeInactive); }
        public Component GetComponentInParent(Type type, bool includeInactive = false) { return go.GetComponentInParent(type, includeInactive); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return go.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        internal bool en = true;
        public bool enabled
        {
            get { return en; }
            set { if (en == value) return; en = value; Engine.Sync(this); }
        }
        public bool isActiveAndEnabled { get { return en && go != null && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        public bool useGUILayout { get; set; } = true;
        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, 1) ?? Engine.FindMethod(GetType(), methodName, 0);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var e = Engine.Call(this, m, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator;
            return e == null ? null : Begin(e, methodName);
        }

        private Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("Coroutine couldn't be started because the routine is null."); return null; }
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine, methodName);
            routines.Add(co);
            Engine.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(IEnumerator routine) { foreach (var co in routines.ToArray()) if (co.root == routine) co.Stop(); }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Stop(); }
        public void StopCoroutine(string methodName) { foreach (var co in routines.ToArray()) if (co.method == methodName) co.Stop(); }
        public void StopAllCoroutines() { if (routines.Count == 0) return; foreach (var co in routines.ToArray()) co.Stop(); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Engine.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return Engine.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }
    }

    public class ScriptableObject : Object
    {
        internal bool soEnabled;

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type) { return Create(type, null); }

        // Unity's creation order: construct, deserialize (json, then the blank-field rules), Awake, OnEnable.
        internal static ScriptableObject Create(Type type, Action<ScriptableObject> populate)
        {
            if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError("Instance of " + type + " couldn't be created because it is abstract or not a ScriptableObject.");
                return null;
            }
            ScriptableObject so;
            try { so = (ScriptableObject)Activator.CreateInstance(type, true); }
            catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            populate?.Invoke(so);
            Serial.FillAsset(so);
            Start(so);
            return so;
        }

        internal static void Start(ScriptableObject so)
        {
            Engine.Message(so, "Awake");
            so.soEnabled = true;
            Engine.Message(so, "OnEnable");
        }
    }
}
