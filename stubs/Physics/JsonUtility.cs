// Stand-in for the Unity engine (not Unity's code): JsonUtility over Unity's serialization rules, on System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    // Fields written: public or [SerializeField], not static, readonly or [NonSerialized], of these kinds:
    // numbers, bool, string, enums (as numbers), [Serializable] classes and structs, Unity's structs
    // (Vector3 as x/y/z), and arrays and Lists of those. Object references are left out.
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var stream = new MemoryStream();
            var options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (var w = new Utf8JsonWriter(stream, options))
                Write(w, obj, obj.GetType(), 0);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // A type derived from UnityEngine.Object still gets an instance here, from its
            // parameterless constructor or as an uninitialized object, whereas Unity's FromJson
            // throws ArgumentException for such types.
            object obj = New(type);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        // Fields missing from the text keep their values.
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using var doc = JsonDocument.Parse(json);
            Read(doc.RootElement, objectToOverwrite.GetType(), objectToOverwrite);
        }

        private static object New(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        private static Type Element(Type t) => t.IsArray ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        private static bool Serializable(Type t, bool inList = false)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            Type e = Element(t);
            if (e != null) return !inList && (!t.IsArray || t.GetArrayRank() == 1) && Serializable(e, true);
            return t.IsDefined(typeof(SerializableAttribute), false) || t.IsValueType && t.Namespace == "UnityEngine";
        }

        private static List<FieldInfo> Fields(Type t)
        {
            var list = new List<FieldInfo>();
            // Base classes first; the engine's own classes hold nothing to write.
            for (; t != null && t != typeof(object) && t != typeof(ValueType) && !(typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly); t = t.BaseType)
            {
                int at = 0;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        && Serializable(f.FieldType))
                        list.Insert(at++, f);
            }
            return list;
        }

        private static void Write(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float) || t == typeof(double))
            {
                // Shortest text that reads back the same; NaN and infinities as strings, which JSON numbers cannot hold.
                double d = Convert.ToDouble(v);
                if (!double.IsFinite(d)) w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
                else if (v is float f) w.WriteNumberValue(f);
                else w.WriteNumberValue(d);
            }
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (t.IsPrimitive || t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture));
            else if (Element(t) is Type e)
            {
                w.WriteStartArray();
                if (v != null)
                    foreach (var x in (IEnumerable)v) Write(w, x, e, depth + 1);
                w.WriteEndArray();
            }
            else
            {
                // Unity has no null for these: a missing object is written with its defaults (to a depth limit).
                w.WriteStartObject();
                if (v == null && depth < 10) v = New(t);
                if (v != null)
                    foreach (var f in Fields(t))
                    {
                        w.WritePropertyName(f.Name);
                        Write(w, f.GetValue(v), f.FieldType, depth + 1);
                    }
                w.WriteEndObject();
            }
        }

        private static object Read(JsonElement j, Type t, object current)
        {
            if (j.ValueKind == JsonValueKind.Null) return current;
            if (t == typeof(string)) return j.ValueKind == JsonValueKind.String ? j.GetString() : j.GetRawText();
            if (t == typeof(bool)) return j.ValueKind == JsonValueKind.True || j.ValueKind == JsonValueKind.Number && j.GetDouble() != 0;
            if (t.IsPrimitive || t.IsEnum)
            {
                double d = j.ValueKind == JsonValueKind.String ? double.Parse(j.GetString(), CultureInfo.InvariantCulture) : j.GetDouble();
                if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
                long l = j.ValueKind == JsonValueKind.Number && j.TryGetInt64(out long exact) ? exact : (long)d;
                return t.IsEnum ? Enum.ToObject(t, l) : Convert.ChangeType(l, t, CultureInfo.InvariantCulture);
            }
            if (Element(t) is Type e)
            {
                if (j.ValueKind != JsonValueKind.Array) return current;
                var items = new List<object>();
                foreach (var x in j.EnumerateArray()) items.Add(Read(x, e, e.IsValueType ? Activator.CreateInstance(e) : null));
                IList list = t.IsArray ? Array.CreateInstance(e, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                    if (t.IsArray) list[i] = items[i];
                    else list.Add(items[i]);
                return list;
            }
            if (j.ValueKind != JsonValueKind.Object) return current;
            object obj = current ?? New(t);
            foreach (var f in Fields(t))
                if (j.TryGetProperty(f.Name, out JsonElement p))
                    f.SetValue(obj, Read(p, f.FieldType, f.GetValue(obj)));
            return obj;
        }
    }
}
