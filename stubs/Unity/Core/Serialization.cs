// Stand-in for Unity's serialization: filling serialized fields the way scene/prefab loading leaves them, Instantiate's deep copy, and JsonUtility's field rules (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
#pragma warning disable SYSLIB0050 // Unity's own [Serializable]/[NonSerialized] flags are what is read here

namespace UnityEngine
{
    internal static class Serial
    {
        private enum Kind { String, Array, List, Class, Struct, Asset, GameObj, Comp, OtherObject }
        private sealed class Slot { public FieldInfo f; public Kind k; public Type elem; }
        private sealed class Ctx { public GameObject owner; public bool assetRoots; }
        /// <summary>
        /// Nesting stops at five levels here, while Unity's serializer stops at ten, so plain
        /// classes nested deeper stay null or unfilled in this stub.
        /// </summary>
        private const int MaxDepth = 5;
        internal static readonly Assembly Own = typeof(Object).Assembly;
        private static readonly ConcurrentDictionary<Type, Slot[]> plans = new ConcurrentDictionary<Type, Slot[]>();

        internal static bool IsCoreType(Type t)
        {
            return t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component)
                || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        internal static IEnumerable<FieldInfo> InstanceFields(Type type)
        {
            for (var t = type; t != null && !IsCoreType(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        // Unity's rule: public or [SerializeField], not static/readonly/[NonSerialized], no delegates.
        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                && !typeof(Delegate).IsAssignableFrom(f.FieldType);
        }

        internal static bool HasSerializable(Type t)
        {
            for (var x = t; x != null && x.Assembly == Own; x = x.BaseType)
                if ((x.Attributes & TypeAttributes.Serializable) != 0) return true;
            return false;
        }

        internal static bool IsPlainSerializable(Type t)
        {
            return t.Assembly == Own && !t.IsAbstract && !t.IsInterface && !t.IsGenericTypeDefinition && !t.IsPrimitive && !t.IsEnum
                && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && HasSerializable(t);
        }

        internal static Type ListElement(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        private static Slot[] Plan(Type type)
        {
            return plans.GetOrAdd(type, t =>
            {
                var list = new List<Slot>();
                foreach (var f in InstanceFields(t))
                {
                    if (!IsSerialized(f)) continue;
                    var ft = f.FieldType;
                    Kind? k = null;
                    Type elem = null;
                    if (ft == typeof(string)) k = Kind.String;
                    else if ((elem = ListElement(ft)) != null) k = ft.IsArray ? Kind.Array : Kind.List;
                    else if (ft.IsAbstract || ft.IsInterface) k = null;
                    else if (typeof(ScriptableObject).IsAssignableFrom(ft)) k = Kind.Asset;
                    else if (ft == typeof(GameObject)) k = Kind.GameObj;
                    else if (typeof(Component).IsAssignableFrom(ft)) k = Kind.Comp;
                    else if (typeof(Object).IsAssignableFrom(ft)) k = Kind.OtherObject;
                    else if (ft.IsValueType) { if (IsPlainSerializable(ft) && ft != t && Plan(ft).Length > 0) k = Kind.Struct; }
                    else if (IsPlainSerializable(ft)) k = Kind.Class;
                    if (k.HasValue) list.Add(new Slot { f = f, k = k.Value, elem = elem });
                }
                return list.ToArray();
            });
        }

        internal static void FillComponent(Component c) { Fill(c, new Ctx { owner = c.go }, 0); }
        internal static void FillAsset(ScriptableObject so) { Fill(so, new Ctx { assetRoots = true }, 0); }

        private static void Fill(object obj, Ctx ctx, int depth)
        {
            foreach (var s in Plan(obj.GetType()))
            {
                var v = s.f.GetValue(obj);
                var ft = s.f.FieldType;
                switch (s.k)
                {
                    case Kind.String:
                        if (v == null) s.f.SetValue(obj, "");
                        break;
                    case Kind.Array:
                    case Kind.List:
                        if (v == null) s.f.SetValue(obj, s.k == Kind.Array ? Array.CreateInstance(s.elem, 0) : Activator.CreateInstance(ft));
                        else if (depth < MaxDepth && (IsPlainSerializable(s.elem) || s.elem == typeof(string))) FillElements((IList)v, s.elem, ctx, depth);
                        break;
                    case Kind.Class:
                        if (v == null)
                        {
                            if (depth >= MaxDepth || ft == obj.GetType()) break;
                            v = New(ft);
                            if (v == null) break;
                            s.f.SetValue(obj, v);
                        }
                        Fill(v, ctx, depth + 1);
                        break;
                    case Kind.Struct:
                        if (depth < MaxDepth) { Fill(v, ctx, depth + 1); s.f.SetValue(obj, v); }
                        break;
                    case Kind.Asset:
                        // An unassigned ScriptableObject field gets an asset found by its type
                        // name, or a shared blank one, in this stub; Unity leaves an unassigned
                        // reference null.
                        if (v == null) s.f.SetValue(obj, Resources.AssetFor(ft));
                        break;
                    case Kind.GameObj:
                    case Kind.Comp:
                        // An unassigned GameObject or Component field gets a new blank object here
                        // (see Blank) unless the depth or owner check refuses, where Unity leaves
                        // it null, so null checks on such fields seldom see null in this stub.
                        if (v == null) { var b = Blank(ctx, s); if (b != null) s.f.SetValue(obj, b); }
                        break;
                    case Kind.OtherObject:
                        // Other engine object fields, such as textures, get an empty instance
                        // named after the field in this stub; Unity leaves them null.
                        if (v == null) { var o = Placeholder(ft, FieldName(s.f)); if (o != null) s.f.SetValue(obj, o); }
                        break;
                }
            }
            if (obj is ISerializationCallbackReceiver r)
            {
                try { r.OnAfterDeserialize(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        private static void FillElements(IList list, Type elem, Ctx ctx, int depth)
        {
            for (int i = 0; i < list.Count; i++)
            {
                var e = list[i];
                if (e == null) { e = elem == typeof(string) ? "" : New(elem); if (e == null) continue; }
                if (elem != typeof(string)) Fill(e, ctx, depth + 1);
                list[i] = e;
            }
        }

        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); return null; }
        }

        // A blank object for an unassigned object reference: a child of the owner (or a prefab-like asset for assets), bounded depth.
        private static Object Blank(Ctx ctx, Slot s)
        {
            if (ctx.owner == null && !ctx.assetRoots) return null;
            int d = ctx.owner != null ? ctx.owner.blankDepth : 0;
            if (d >= 5) return null;
            var g = new GameObject(FieldName(s.f)) { blankDepth = d + 1 };
            if (ctx.owner != null) g.tr.Reparent(ctx.owner.tr);
            else { g.sceneData?.roots.Remove(g); g.sceneData = null; g.isAsset = true; }
            if (s.k == Kind.GameObj) return g;
            if (typeof(Transform).IsAssignableFrom(s.f.FieldType)) return g.tr;
            return g.AddComponent(s.f.FieldType);
        }

        internal static Object Placeholder(Type t, string name)
        {
            if (t.IsAbstract || !typeof(Object).IsAssignableFrom(t)) return null;
            try { var o = (Object)Activator.CreateInstance(t, true); o.name = name; return o; }
            catch (Exception) { return null; }
        }

        private static string FieldName(FieldInfo f)
        {
            var n = f.Name;
            return n.StartsWith("<") && n.Contains(">") ? n.Substring(1, n.IndexOf('>') - 1) : n;
        }
    }

    internal static class Cloner
    {
        private static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> copyPlans = new ConcurrentDictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.go;
            if (srcGo == null) return CloneAsset(original);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = Build(srcGo, null, map, pairs);
            root.name = srcGo.name + "(Clone)";
            foreach (var kv in pairs) CopyFields(kv.Key, kv.Value, map);
            if (parent != null) root.tr.Reparent(parent);
            if (pos.HasValue) { root.tr.position = pos.Value; root.tr.rotation = rot.Value; }
            else if (parent == null || worldStays) { root.tr.position = srcGo.tr.position; root.tr.rotation = srcGo.tr.rotation; }
            Engine.SyncTree(root);
            return original is GameObject ? root : (Object)map[original];
        }

        private static GameObject Build(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, selfActive = src.selfActive, blankDepth = src.blankDepth, hideFlags = src.hideFlags };
            map[src] = g;
            map[src.tr] = g.tr;
            g.tr.CopyPose(src.tr);
            if (parent != null) g.tr.Reparent(parent);
            foreach (var c in src.comps.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Serial.New(c.GetType());
                if (n == null) continue;
                if (c is Behaviour b) ((Behaviour)n).en = b.en;
                n.hideFlags = c.hideFlags;
                g.Attach(n);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (var child in src.tr.children.ToArray()) Build(child.go, g.tr, map, pairs);
            return g;
        }

        private static Object CloneAsset(Object original)
        {
            Object copy;
            if (original is ScriptableObject so)
                copy = ScriptableObject.Create(so.GetType(), n => CopyFields(so, n, new Dictionary<object, object>(ReferenceEqualityComparer.Instance)));
            else copy = original.CloneShallow();
            if (copy != null) copy.name = original.name + "(Clone)";
            return copy;
        }

        private static bool StandIn(Type t)
        {
            var ns = t.Namespace;
            return ns != null && (ns.StartsWith("UnityEngine") || ns.StartsWith("TMPro"));
        }

        private static bool IsUnityEvent(Type t)
        {
            for (var x = t; x != null; x = x.BaseType) if (x.FullName == "UnityEngine.Events.UnityEventBase") return true;
            return false;
        }

        private static bool UnitySerializable(Type t)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsUnityEvent(t)) return true;
            var e = Serial.ListElement(t);
            if (e != null) return Serial.ListElement(e) == null && UnitySerializable(e);
            return Serial.IsPlainSerializable(t);
        }

        // Game types copy what Unity serializes; the engine stand-ins' own types copy their state (collections only when public).
        private static FieldInfo[] CopyPlan(Type type)
        {
            return copyPlans.GetOrAdd(type, t => Serial.InstanceFields(t).Where(f =>
            {
                if (f.IsStatic || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
                if (StandIn(f.DeclaringType))
                    return f.FieldType.IsValueType || f.FieldType == typeof(string) || typeof(Object).IsAssignableFrom(f.FieldType) || Serial.ListElement(f.FieldType) == null && !typeof(IEnumerable).IsAssignableFrom(f.FieldType) || Serial.IsSerialized(f);
                return Serial.IsSerialized(f) && UnitySerializable(f.FieldType);
            }).ToArray());
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in CopyPlan(src.GetType())) f.SetValue(dst, CloneValue(f.GetValue(src), map, 0));
        }

        private static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Delegate) return null;
            if (map.TryGetValue(v, out var done)) return done;
            if (depth > 6) return v;
            if (v is Array a)
            {
                var n = (Array)a.Clone();
                map[v] = n;
                if (!t.GetElementType().IsValueType) for (int i = 0; i < n.Length; i++) n.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                map[v] = n;
                foreach (var item in (IList)v) n.Add(CloneValue(item, map, depth + 1));
                return n;
            }
            if (v is IDictionary d)
            {
                IDictionary n;
                try { n = (IDictionary)Activator.CreateInstance(t); } catch (Exception) { return v; }
                map[v] = n;
                foreach (DictionaryEntry e in d) n[e.Key] = CloneValue(e.Value, map, depth + 1);
                return n;
            }
            if (t.Assembly == Serial.Own && (Serial.HasSerializable(t) || StandIn(t)))
            {
                // A UnityEvent copies its stored calls (targets remapped), not the listeners added in code.
                var n = IsUnityEvent(t) ? Serial.New(t) : memberwise.Invoke(v, null);
                map[v] = n;
                CopyFields(v, n, map);
                return n;
            }
            return v;
        }
    }

    // JsonUtility's view of a type: public and [SerializeField] fields, no properties, no engine object references.
    internal sealed class UnityJsonContract : DefaultContractResolver
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityJsonContract(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        };

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            var list = new List<MemberInfo>();
            var stack = new List<Type>();
            for (var t = objectType; t != null && !Serial.IsCoreType(t); t = t.BaseType) stack.Insert(0, t);
            foreach (var t in stack)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serial.IsSerialized(f) && !typeof(Object).IsAssignableFrom(f.FieldType)) list.Add(f);
            return list;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var p = base.CreateProperty(member, memberSerialization);
            p.PropertyName = member.Name;
            p.Readable = true;
            p.Writable = true;
            p.Ignored = false;
            return p;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            var c = base.CreateObjectContract(objectType);
            if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
            {
                c.OnSerializingCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                c.OnDeserializedCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
            }
            return c;
        }
    }
}
