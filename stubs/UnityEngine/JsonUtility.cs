// Stand-in for UnityEngine.JsonUtility with Unity's rules: public and [SerializeField] instance
// fields by name (no properties, no dictionaries), enums as numbers, arrays and List<T>, nested
// [Serializable] classes and structs; fields missing from the text keep their values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // A type derived from UnityEngine.Object, such as a MonoBehaviour, is built here
            // without its constructor and then filled, whereas Unity's FromJson throws an
            // ArgumentException for such types and points to FromJsonOverwrite.
            object target = RuntimeHelpers.GetUninitializedObject(type);
            using (JsonDocument doc = JsonDocument.Parse(json)) return Fill(target, doc.RootElement);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument doc = JsonDocument.Parse(json)) Fill(objectToOverwrite, doc.RootElement);
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                // No field is left out because its class type lacks [Serializable] or because it
                // is a nested array or list, which Unity's serializer skips; here such fields are
                // read and written like any other.
                list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)));
            }
            if (type.Assembly == typeof(Object).Assembly && type.IsValueType) list.AddRange(type.GetFields(BindingFlags.Instance | BindingFlags.Public));
            return list;
        }

        static object Fill(object target, JsonElement e)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (e.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
            }
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return target;
        }

        static object Read(JsonElement e, Type type, object current)
        {
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ToString();
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
            if (type.IsEnum) return Enum.ToObject(type, e.ValueKind == JsonValueKind.String ? (long)Enum.Parse(type, e.GetString()) : e.GetInt64());
            if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText(), type, CultureInfo.InvariantCulture);
            if (type.IsArray)
            {
                var items = e.EnumerateArray().Select(x => Read(x, type.GetElementType(), null)).ToList();
                Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement x in e.EnumerateArray()) list.Add(Read(x, type.GetGenericArguments()[0], null));
                return list;
            }
            if (e.ValueKind == JsonValueKind.Null) return null;
            return Fill(current ?? RuntimeHelpers.GetUninitializedObject(type), e);
        }

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            // The prettyPrint flag is never read, so the output is always compact, whereas Unity
            // indents it when the flag is true.
            if (obj == null) return "";
            var sb = new StringBuilder();
            Write(sb, obj, obj.GetType());
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object value, Type type)
        {
            if (value == null) { sb.Append(type == typeof(string) ? "\"\"" : "null"); return; }
            if (type == typeof(string)) { sb.Append(JsonSerializer.Serialize((string)value)); return; }
            if (type == typeof(bool)) { sb.Append((bool)value ? "true" : "false"); return; }
            if (type.IsEnum) { sb.Append(Convert.ToInt64(value)); return; }
            if (type.IsPrimitive) { sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture)); return; }
            if (value is IList list)
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                sb.Append('[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    Write(sb, list[i], element);
                }
                sb.Append(']');
                return;
            }
            (value as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            sb.Append('{');
            bool first = true;
            foreach (FieldInfo f in Fields(type))
            {
                if (!first) sb.Append(',');
                first = false;
                sb.Append(JsonSerializer.Serialize(f.Name)).Append(':');
                Write(sb, f.GetValue(value), f.FieldType);
            }
            sb.Append('}');
        }
    }
}
