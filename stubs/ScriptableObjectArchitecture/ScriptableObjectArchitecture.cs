// Stand-in for ScriptableObject-Architecture (ScriptableObjectArchitecture: variables, game events, collections).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ScriptableObjectArchitecture
{
    public abstract class GameEventBase<T> : ScriptableObject
    {
        private List<Action<T>> listeners;
        private List<Action<T>> Listeners { get { return listeners ?? (listeners = new List<Action<T>>()); } }

        public void AddListener(Action<T> action) { if (action != null && !Listeners.Contains(action)) Listeners.Add(action); }
        public void RemoveListener(Action<T> action) { Listeners.Remove(action); }

        public virtual void Raise(T value)
        {
            foreach (var action in Listeners.ToArray()) action(value);
        }
    }

    // Value set raises the change to the variable's listeners.
    public abstract class BaseVariable<T> : GameEventBase<T>
    {
        [SerializeField] protected T _value;

        public virtual T Value
        {
            get { return _value; }
            set
            {
                _value = value;
                Raise(value);
            }
        }

        public static implicit operator T(BaseVariable<T> variable) { return variable.Value; }
    }

    public class IntVariable : BaseVariable<int> { }
    public class FloatVariable : BaseVariable<float> { }
    public class BoolVariable : BaseVariable<bool> { }
    public class StringVariable : BaseVariable<string> { }
    public class ColorVariable : BaseVariable<Color> { }

    public class IntGameEvent : GameEventBase<int> { }
    public class BoolGameEvent : GameEventBase<bool> { }

    // Filled from its asset like Unity does: the serialized list field `_list` (an object to JSON, not an array).
    [Newtonsoft.Json.JsonObject]
    public class Collection<T> : ScriptableObject, IEnumerable<T>
    {
        [SerializeField] private List<T> _list = new List<T>();

        public List<T> List { get { return _list ?? (_list = new List<T>()); } }
        public int Count { get { return List.Count; } }
        public T this[int index] { get { return List[index]; } set { List[index] = value; } }

        public void Add(T item) { List.Add(item); }
        public bool Remove(T item) { return List.Remove(item); }
        public void Clear() { List.Clear(); }
        public bool Contains(T item) { return List.Contains(item); }
        public T[] ToArray() { return List.ToArray(); }

        public IEnumerator<T> GetEnumerator() { return List.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return List.GetEnumerator(); }
    }
}
