/*
 * Pools objects made by a factory delegate and tracks them in one list. Each object's own Released
 * and Allocated flags tell whether it is free. GetObject first prunes destroyed Unity objects,
 * then reuses the first free entry or creates a new one. ReleasePoolObject takes an object back
 * and adds it to the list if the list does not hold it yet.
 */
using System;
using System.Collections.Generic;

namespace CombatSystem.GamePlay
{
    /// A pool of one prefab's objects: hands out a released object (or creates one), takes objects back when they
    /// are released. initialCount objects are made up front; a pool that may not expand hands out null when all are in use.
    public class ObjectPooler : IObjectPooler
    {
        private readonly List<IPoolableObject> objects = new List<IPoolableObject>();
        private readonly bool expandable;

        public IPoolableObject PoolableObject { get; }
        public Func<IPoolableObject> CreateObject { get; }

        public ObjectPooler(IPoolableObject prefab, Func<IPoolableObject> createObject, int initialCount = 0, bool expandable = true)
        {
            PoolableObject = prefab;
            CreateObject = createObject;
            this.expandable = expandable;
            for (var i = 0; i < initialCount; i++)
            {
                var obj = Create();
                // Warm-up objects are released at once, so the first GetObject calls reuse them
                // instead of creating more.
                if (obj != null && !obj.Released) obj.Release(false);
            }
        }

        public IPoolableObject GetObject()
        {
            // Objects destroyed outside the pool stay in the list until this removes them, so Find
            // never returns a destroyed object.
            objects.RemoveAll(IsDestroyed);
            var obj = objects.Find(o => o.Released && !o.Allocated);
            // A pool that cannot expand returns null when every object is in use, and so does any
            // pool whose factory returns null.
            if (obj == null && expandable) obj = Create();
            if (obj != null) obj.Allocated = true;
            return obj;
        }

        public void ReleasePoolObject(IPoolableObject obj)
        {
            if (obj == null || IsDestroyed(obj)) return;
            obj.Release(false);
            obj.Allocated = false;
            // An object this pool did not create joins the list here and is handed out by later
            // GetObject calls.
            if (!objects.Contains(obj)) objects.Add(obj);
        }

        public void ReleaseAll()
        {
            // Both loops iterate a copied array, so the list can change during the loop.
            foreach (var obj in objects.ToArray())
            {
                if (!IsDestroyed(obj) && !obj.Released) ReleasePoolObject(obj);
            }
        }

        public void ClearPool()
        {
            foreach (var obj in objects.ToArray())
            {
                if (!IsDestroyed(obj)) obj.RemoveFromPool();
            }
            objects.Clear();
        }

        private IPoolableObject Create()
        {
            var obj = CreateObject?.Invoke();
            if (obj == null) return null;
            obj.Pool = this;
            objects.Add(obj);
            return obj;
        }

        /// <summary>
        /// Unity's overloaded == makes a destroyed object equal null even though the C# reference
        /// is still set; objects that are not Unity objects never count as destroyed.
        /// </summary>
        private static bool IsDestroyed(IPoolableObject obj) => obj is UnityEngine.Object unityObject && unityObject == null;
    }
}
