/*
 * Converts Vector2, Vector3, Vector2Int and Color for Newtonsoft.Json. Reading loads the whole
 * token and pulls named fields through Value, which falls back to a default for any absent or null
 * field. Writing emits vectors as objects and colors as an RGBA hex string, which reads back
 * through the string branch.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Game.Model
{
    /// Reads and writes the engine's value types in collection models: vectors as {x,y(,z)} and colors as "#RRGGBB(AA)" or {r,g,b,a}.
    public class ModelConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Vector2) || objectType == typeof(Vector3) || objectType == typeof(Vector2Int) || objectType == typeof(Color);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            if (objectType == typeof(Color))
            {
                if (token.Type == JTokenType.String)
                    return ColorUtility.TryParseHtmlString((string)token, out var color) ? color : Color.white;
                // Missing channels default to 1, so {"r":0.5} reads as (0.5, 1, 1, 1).
                return new Color(Value(token, "r", 1f), Value(token, "g", 1f), Value(token, "b", 1f), Value(token, "a", 1f));
            }
            // Components are read as floats and cast, which truncates toward zero, so 2.7 becomes
            // 2.
            if (objectType == typeof(Vector2Int)) return new Vector2Int((int)Value(token, "x", 0f), (int)Value(token, "y", 0f));
            if (objectType == typeof(Vector2)) return new Vector2(Value(token, "x", 0f), Value(token, "y", 0f));
            // Vector3 is the only type CanConvert accepts that is left here.
            return new Vector3(Value(token, "x", 0f), Value(token, "y", 0f), Value(token, "z", 0f));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JObject result;
            switch (value)
            {
                // Alpha is always written, so opaque red becomes "#FF0000FF".
                case Color c: writer.WriteValue("#" + ColorUtility.ToHtmlStringRGBA(c)); return;
                case Vector2Int v: result = new JObject { ["x"] = v.x, ["y"] = v.y }; break;
                case Vector2 v: result = new JObject { ["x"] = v.x, ["y"] = v.y }; break;
                case Vector3 v: result = new JObject { ["x"] = v.x, ["y"] = v.y, ["z"] = v.z }; break;
                default: writer.WriteNull(); return;
            }
            result.WriteTo(writer);
        }

        private static float Value(JToken token, string name, float fallback)
        {
            // A token that is not an object, such as a number or an array, yields the fallback for
            // every field.
            var value = token is JObject o ? o[name] : null;
            return value == null || value.Type == JTokenType.Null ? fallback : value.Value<float>();
        }
    }
}
