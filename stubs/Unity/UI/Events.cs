// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction); the engine is not available here.
// A layout's stored calls (Unity's persistent listeners) are written in its prefab json as
// "onClick": {"calls": [{"target": {"$ref": "path"}, "method": "Name", "argument": value}]}: the method is found on the
// target object or its components (public or not, as Unity finds it); it takes the stored argument where one is given, else the event's own arguments.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    // One stored call of a layout.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public string argument;

        internal void Invoke(object[] args)
        {
            // A GameObject target also has each of its components searched, and the first
            // same-named method whose parameters fit is the one that runs; Unity resolves the
            // method on the stored target's own type only, because the editor stores the chosen
            // component itself as the target.
            var owners = target is GameObject go ? new object[] { go }.Concat(go.GetComponents<Component>()) : new object[] { target };
            foreach (var owner in owners.Where(o => o != null))
                foreach (var m in owner.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.Name == method))
                {
                    var ps = m.GetParameters();
                    object[] values;
                    if (argument != null && ps.Length == 1) values = new[] { Convert(argument, ps[0].ParameterType) };
                    else if (argument == null && ps.Length == args.Length && ps.Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok)) values = args;
                    else if (ps.Length == 0) values = Array.Empty<object>();
                    else continue;
                    m.Invoke(owner, values);
                    return;
                }
            Debug.LogError("UnityEvent: no method '" + method + "' on '" + (target ? target.name : "null") + "'");
        }

        private static object Convert(string value, Type type)
        {
            if (type == typeof(string)) return value;
            if (type.IsEnum) return Enum.Parse(type, value);
            return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> listeners;
        [SerializeField] private List<PersistentCall> calls = new List<PersistentCall>();

        protected void Add(Delegate d) { if (d != null) (listeners ??= new List<Delegate>()).Add(d); }
        protected void Remove(Delegate d) { if (d != null && listeners != null) listeners.Remove(d); }
        public void RemoveAllListeners() { listeners?.Clear(); }
        public int GetPersistentEventCount() { return calls?.Count ?? 0; }

        // The stored calls run first, then the listeners added in code, as Unity does.
        protected Delegate[] Snapshot(params object[] args)
        {
            if (calls != null)
                foreach (var c in calls.ToArray())
                {
                    try { c.Invoke(args); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                }
            return listeners == null ? Array.Empty<Delegate>() : listeners.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { foreach (UnityAction d in Snapshot()) d(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> d in Snapshot(arg0)) d(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> d in Snapshot(arg0, arg1)) d(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> d in Snapshot(arg0, arg1, arg2)) d(arg0, arg1, arg2); }
    }
}
