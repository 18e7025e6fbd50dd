// Stand-in for Unity's JsonUtility. Not the real Unity: System.Text.Json over the fields Unity serializes (public or
// [SerializeField]; not properties, dictionaries or [NonSerialized]); enums as numbers, List<T> and arrays, nested
// [Serializable] classes and structs; a UnityEngine.Object reference is written as {"instanceID":n} and not read back.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var buffer = new ArrayBufferWriter<byte>();
            using (var w = new Utf8JsonWriter(buffer, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(buffer.WrittenSpan);
        }

        /// <summary>
        /// Unity also has JsonUtility.FromJsonOverwrite, which this stub lacks. Unity's FromJson
        /// throws an ArgumentException when T derives from MonoBehaviour or ScriptableObject, and
        /// this stub makes no such check.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            var obj = Cloner.NewInstance(typeof(T));
            try
            {
                using var doc = JsonDocument.Parse(json);
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON parse error: the root is not an object.");
                ReadObject(doc.RootElement, obj);
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            return (T)obj;
        }

        // Fields as Unity picks them; the Object/Component/Behaviour/MonoBehaviour/ScriptableObject bookkeeping is left out.
        static IEnumerable<FieldInfo> Fields(Type t)
        {
            foreach (var f in Cloner.SerializedFields(t))
                if (f.DeclaringType.Assembly != typeof(Object).Assembly || !typeof(Object).IsAssignableFrom(f.DeclaringType)) yield return f;
        }

        static bool IsSupported(Type t, bool allowCollection = true)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSupported(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return allowCollection && IsSupported(t.GetGenericArguments()[0], false);
            if (t.IsValueType) return t.IsSerializable || t.Assembly == typeof(Object).Assembly;
            return Cloner.IsSerializableClass(t);
        }

        static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            if (depth <= MaxDepth)
                foreach (var f in Fields(obj.GetType()))
                    if (IsSupported(f.FieldType)) { w.WritePropertyName(f.Name); WriteValue(w, f.GetValue(obj), f.FieldType, depth); }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
            if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
            if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (t == typeof(float) || t == typeof(double) || t == typeof(decimal))
            {
                double d = Convert.ToDouble(v);
                if (!double.IsFinite(d)) w.WriteStringValue(d.ToString(System.Globalization.CultureInfo.InvariantCulture));
                else if (t == typeof(float)) w.WriteNumberValue((float)v);
                else w.WriteNumberValue(d);
                return;
            }
            if (t == typeof(ulong)) { w.WriteNumberValue((ulong)v); return; }
            if (t.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", Object.IsNull((Object)v) ? 0 : ((Object)v).GetInstanceID());
                w.WriteEndObject();
                return;
            }
            var et = ElementType(t);
            if (et != null)
            {
                w.WriteStartArray();
                if (v != null) foreach (var item in (IEnumerable)v) WriteValue(w, item, et, depth + 1);
                w.WriteEndArray();
                return;
            }
            // A null [Serializable] class is written with its default field values, as Unity does.
            WriteObject(w, v ?? Cloner.NewInstance(t), depth + 1);
        }

        static void ReadObject(JsonElement e, object obj)
        {
            foreach (var f in Fields(obj.GetType()))
                if (IsSupported(f.FieldType) && e.TryGetProperty(f.Name, out var p) && TryRead(p, f.FieldType, f.GetValue(obj), out var v))
                    f.SetValue(obj, v);
        }

        static bool TryRead(JsonElement e, Type t, object existing, out object result)
        {
            result = null;
            var k = e.ValueKind;
            if (t == typeof(string))
            {
                if (k == JsonValueKind.String) result = e.GetString();
                else if (k == JsonValueKind.Null) result = "";
                else return false;
                return true;
            }
            if (t == typeof(bool))
            {
                if (k != JsonValueKind.True && k != JsonValueKind.False) return false;
                result = k == JsonValueKind.True;
                return true;
            }
            if (t.IsEnum || t.IsPrimitive || t == typeof(decimal))
            {
                double d;
                if (k == JsonValueKind.Number) d = e.GetDouble();
                else if (k == JsonValueKind.String && double.TryParse(e.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d)) { }
                else return false;
                if (t.IsEnum) { result = Enum.ToObject(t, e.TryGetInt64(out var l) ? l : (long)d); return true; }
                if (t == typeof(float) || t == typeof(double) || t == typeof(decimal)) { result = Convert.ChangeType(d, t); return true; }
                result = e.TryGetInt64(out var n) ? Convert.ChangeType(n, t) : Convert.ChangeType(Math.Truncate(d), t);
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t)) return false;
            var et = ElementType(t);
            if (et != null)
            {
                var items = new List<object>();
                if (k == JsonValueKind.Array)
                    foreach (var item in e.EnumerateArray())
                        items.Add(TryRead(item, et, null, out var v) ? v : et.IsValueType ? Activator.CreateInstance(et) : null);
                else if (k != JsonValueKind.Null) return false;
                if (t.IsArray)
                {
                    var arr = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    result = arr;
                }
                else
                {
                    var list = (IList)Activator.CreateInstance(t);
                    foreach (var item in items) list.Add(item);
                    result = list;
                }
                return true;
            }
            if (k != JsonValueKind.Object) return false;
            var obj = existing ?? Cloner.NewInstance(t);
            ReadObject(e, obj);
            result = obj;
            return true;
        }
    }
}
