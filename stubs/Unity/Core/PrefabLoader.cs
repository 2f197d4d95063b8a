// Stand-in for Unity's prefab assets and asset references (the engine is not available here). A prefab is the file
// Resources/<path>.prefab.json: {"name", "active", "tag", "layer", "position", "rotation" (euler), "scale",
// "components": [{"$type": "TypeName", field: value, ...}], "children": [ same shape ]}. Fields follow JsonUtility's
// rules (engine components also take their public properties, e.g. a collider's size); an object reference is written
// {"$ref": "child/path"} (an object of this prefab, "" for its root; the field's type picks the GameObject, Transform or
// component there) or {"$asset": "Resources/path"} (another asset, also inside a ScriptableObject's json); null leaves
// a reference unassigned (no blank placeholder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal static class PrefabLoader
    {
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        // Resources.Load of a path that has a .prefab.json: the prefab's root object, or its component of the type asked.
        internal static Object Load(string file, Type type)
        {
            if (!(type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))) return null;
            if (!prefabs.TryGetValue(file, out var root) || !root)
            {
                JObject data;
                try { data = JObject.Parse(File.ReadAllText(file)); }
                catch (Exception e) { Debug.LogError("Resources: cannot read '" + file + "': " + e.Message); return null; }
                var name = Path.GetFileName(file);
                prefabs[file] = root = Build(data, name.Substring(0, name.Length - ".prefab.json".Length));
            }
            return type == typeof(Object) || type == typeof(GameObject) ? (Object)root : root.GetComponent(type);
        }

        // The {"$asset"} references inside a ScriptableObject's json (the other fields are already read).
        internal static void Link(JObject data, ScriptableObject so)
        {
            if (data.Descendants().OfType<JProperty>().Any(p => p.Name == "$asset"))
                Serializer(null).Populate(data.CreateReader(), so);
        }

        private static GameObject Build(JObject data, string name)
        {
            var pending = new List<KeyValuePair<Component, JObject>>();
            var root = Create(data, null, pending);
            root.name = name;
            root.sceneData?.roots.Remove(root);
            root.sceneData = null;
            root.isAsset = true;
            var serializer = Serializer(root);
            foreach (var p in pending)
            {
                var fields = (JObject)p.Value.DeepClone();
                fields.Remove("$type");
                try { serializer.Populate(fields.CreateReader(), p.Key); }
                catch (Exception e) { Debug.LogError("Resources: prefab '" + name + "': " + p.Key.GetType().Name + ": " + e.Message); }
            }
            foreach (var p in pending)
            {
                Serial.FillComponent(p.Key);
                foreach (var f in Serial.InstanceFields(p.Key.GetType()))
                    if (p.Value.TryGetValue(f.Name, out var v) && v.Type == JTokenType.Null && f.GetValue(p.Key) is Object blank)
                    {
                        f.SetValue(p.Key, null);
                        Object.DestroyImmediate(blank is Component bc ? bc.go : blank);
                    }
            }
            foreach (var p in pending) Engine.Sync(p.Key);
            return root;
        }

        private static GameObject Create(JObject data, Transform parent, List<KeyValuePair<Component, JObject>> pending)
        {
            var g = new GameObject((string)data["name"] ?? "GameObject");
            if (parent != null) g.tr.Reparent(parent);
            g.selfActive = (bool?)data["active"] ?? true;
            g.tag = (string)data["tag"] ?? g.tag;
            g.layer = (int?)data["layer"] ?? 0;
            if (data["position"] is JObject pos) g.tr.localPosition = pos.ToObject<Vector3>();
            if (data["rotation"] is JObject rot) g.tr.localRotation = Quaternion.Euler(rot.ToObject<Vector3>());
            if (data["scale"] is JObject scale) g.tr.localScale = scale.ToObject<Vector3>();
            foreach (var c in (data["components"] as JArray ?? new JArray()).OfType<JObject>())
            {
                var typeName = (string)c["$type"];
                var type = Serial.Own.GetType(typeName ?? "") ?? Serial.Own.GetTypes().FirstOrDefault(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t));
                if (type == null || type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError("Resources: no component type '" + typeName + "'"); continue; }
                Component comp = typeof(Transform).IsAssignableFrom(type) ? g.tr : g.GetComponent(type);
                if (comp == null)
                {
                    comp = (Component)Serial.New(type);
                    if (comp == null) continue;
                    g.Attach(comp);
                }
                pending.Add(new KeyValuePair<Component, JObject>(comp, c));
            }
            foreach (var child in (data["children"] as JArray ?? new JArray()).OfType<JObject>()) Create(child, g.tr, pending);
            return g;
        }

        private static JsonSerializer Serializer(GameObject root)
        {
            return JsonSerializer.Create(new JsonSerializerSettings
            {
                ContractResolver = new Contract(),
                Converters = { new Reference(root) },
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            });
        }

        // JsonUtility's field rules, object references included.
        private sealed class Contract : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = Serial.InstanceFields(objectType).Where(Serial.IsSerialized).Cast<MemberInfo>().ToList();
                // Engine components' own values are properties here (also where a library's control derives from one).
                if (typeof(Component).IsAssignableFrom(objectType))
                    members.AddRange(objectType.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                        .Where(p => p.DeclaringType.Namespace != null && p.DeclaringType.Namespace.StartsWith("UnityEngine"))
                        .Where(p => p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0));
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.PropertyName = member.Name;
                p.Readable = p.Writable = true;
                p.Ignored = false;
                return p;
            }
        }

        private sealed class Reference : JsonConverter
        {
            private readonly GameObject root;
            public Reference(GameObject root) { this.root = root; }
            public override bool CanWrite => false;
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }

            public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer)
            {
                var token = JToken.Load(reader);
                if (!(token is JObject o)) return existing;
                if (o["$asset"] != null) return Resources.Load((string)o["$asset"], type == typeof(Object) ? typeof(GameObject) : type);
                var path = (string)o["$ref"];
                if (path == null || root == null) return existing;
                var t = path.Trim('/', '.').Length == 0 ? root.tr : root.tr.Find(path.Trim('/'));
                if (t == null) { Debug.LogError("Resources: prefab '" + root.name + "' has no object '" + path + "'"); return null; }
                if (type == typeof(GameObject) || type == typeof(Object)) return t.go;
                return typeof(Transform).IsAssignableFrom(type) ? t : t.go.GetComponent(type);
            }
        }
    }
}
