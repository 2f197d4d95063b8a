/*
 * Maps keys to concrete classes and builds them on demand through Activator, which also reaches
 * non-public constructors. FactoryRegistry holds the entries. Factory<TKey,TBase> finds an entry
 * either by key equality or by taking the first entry whose key is a TKey and whose type can be
 * assigned to the requested type.
 */
using System;
using System.Collections.Generic;

namespace Game.Core
{
    /// The classes registered by key (FactoryHelper.Setup registers every [Factory(key)] class); singletons are made once.
    public static class FactoryRegistry
    {
        private class Entry
        {
            public object Key;
            public Type Type;
            public bool IsSingleton;
            public object Instance;
        }

        private static readonly List<Entry> entries = new List<Entry>();

        public static void Register(object key, Type type, bool isSingleton)
        {
            // Registering a key again replaces the earlier entry, together with any singleton
            // instance it had built.
            entries.RemoveAll(e => Equals(e.Key, key));
            entries.Add(new Entry { Key = key, Type = type, IsSingleton = isSingleton });
        }

        private static object Create(Func<Entry, bool> match)
        {
            // The first lookup against an empty registry runs FactoryHelper.Setup to fill it.
            if (entries.Count == 0) FactoryHelper.Setup();
            var entry = entries.Find(e => match(e));
            if (entry == null) return null;
            // A non-singleton entry gets a new object on every request.
            if (!entry.IsSingleton) return Activator.CreateInstance(entry.Type, true);
            // A singleton is built on its first request, and every later request returns that same
            // object.
            return entry.Instance ??= Activator.CreateInstance(entry.Type, true);
        }

        internal static object ByKey(object key) => Create(e => Equals(e.Key, key));
        internal static object ByType<TKey>(Type type) => Create(e => e.Key is TKey && type.IsAssignableFrom(e.Type));
    }

    /// Hands out the implementation of TBase registered under a key of type TKey.
    public class Factory<TKey, TBase> where TBase : class
    {
        public static T Get<T>(TKey key) where T : class, TBase
        {
            return FactoryRegistry.ByKey(key) as T;
        }

        public static T Get<T>() where T : class, TBase
        {
            return FactoryRegistry.ByType<TKey>(typeof(T)) as T;
        }
    }
}
