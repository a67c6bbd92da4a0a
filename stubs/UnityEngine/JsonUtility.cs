// Stand-in for Unity's JsonUtility (engine not on this machine): the fields SerializationRules names, arrays and lists,
// nested [Serializable] classes, enums as numbers; no dictionaries, no properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            if (obj == null)
                return "";
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj);
            return System.Text.Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
                return default;
            // Nothing here checks T: Unity throws an ArgumentException when T derives from
            // MonoBehaviour or ScriptableObject, but this stub constructs such a type like any
            // other class.
            object obj = New(typeof(T));
            FromJsonOverwrite(json, obj);
            return (T)obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json))
                return;
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    throw new ArgumentException("JSON must represent an object type.");
                ReadObject(doc.RootElement, objectToOverwrite);
            }
        }

        static void WriteObject(Utf8JsonWriter w, object obj)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in SerializationRules.Fields(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.FieldType, f.GetValue(obj));
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, Type t, object v)
        {
            if (t == typeof(string))
                w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool))
                w.WriteBooleanValue((bool)v);
            else if (t == typeof(float))
                w.WriteNumberValue((float)v);
            else if (t == typeof(double))
                w.WriteNumberValue((double)v);
            else if (t.IsEnum || t.IsPrimitive)
                w.WriteNumberValue(Convert.ToDecimal(v, CultureInfo.InvariantCulture));
            else if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v == null ? 0 : ((Object)v).GetInstanceID());
                w.WriteEndObject();
            }
            else if (t.IsArray || t.IsGenericType)
            {
                Type et = ElementType(t);
                w.WriteStartArray();
                if (v != null)
                {
                    foreach (object e in (IEnumerable)v)
                        WriteValue(w, et, e);
                }
                w.WriteEndArray();
            }
            else
                WriteObject(w, v ?? Activator.CreateInstance(t, true));
        }

        // As Unity: a class without a parameterless constructor is made without running one.
        static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        static Type ElementType(Type t)
        {
            return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        }

        static void ReadObject(JsonElement e, object obj)
        {
            foreach (FieldInfo f in SerializationRules.Fields(obj.GetType()))
            {
                JsonElement v;
                if (e.TryGetProperty(f.Name, out v) && !typeof(Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(obj, ReadValue(v, f.FieldType, f.GetValue(obj)));
            }
        }

        static object ReadValue(JsonElement e, Type t, object old)
        {
            if (t == typeof(string))
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? old : e.GetRawText();
            if (t == typeof(bool))
                return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
            if (t.IsPrimitive || t.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.String && t.IsEnum)
                    return Enum.Parse(t, e.GetString(), true);
                double d;
                if (e.ValueKind == JsonValueKind.Number)
                    d = e.GetDouble();
                else if (!(e.ValueKind == JsonValueKind.String && double.TryParse(e.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)))
                    return old;
                Type nt = t.IsEnum ? Enum.GetUnderlyingType(t) : t;
                object n = nt == typeof(float) || nt == typeof(double) ? Convert.ChangeType(d, nt) : Convert.ChangeType(Math.Truncate(d), nt, CultureInfo.InvariantCulture);
                return t.IsEnum ? Enum.ToObject(t, n) : n;
            }
            if (t.IsArray || t.IsGenericType)
            {
                Type et = ElementType(t);
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                if (e.ValueKind == JsonValueKind.Array)
                {
                    foreach (JsonElement item in e.EnumerateArray())
                        list.Add(typeof(Object).IsAssignableFrom(et) ? null : ReadValue(item, et, null));
                }
                if (!t.IsArray)
                    return list;
                Array a = Array.CreateInstance(et, list.Count);
                list.CopyTo(a, 0);
                return a;
            }
            object obj = old ?? New(t);
            if (e.ValueKind == JsonValueKind.Object)
                ReadObject(e, obj);
            return obj;
        }
    }
}
