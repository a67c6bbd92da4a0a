// Stand-in for Unity's PlayerPrefs (engine not on this machine): kept in prefs.json under Application.persistentDataPath,
// read at first use, written on Save and when the process ends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Only int and string values are kept here; Unity's PlayerPrefs also has SetFloat, GetFloat,
    /// DeleteKey and DeleteAll, which this stub lacks.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static bool dirty;

        static PlayerPrefs()
        {
            EngineHost.ResetHooks += HostReload;
            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                if (dirty)
                    Save();
            };
        }

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "prefs.json"); }
        }

        // Drops the values held in memory (unsaved changes are lost); the file is read again at the next use.
        internal static void HostReload()
        {
            values = null;
            dirty = false;
        }

        // The file holds an "int" and a "string" section.
        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null)
                    return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                        foreach (JsonProperty section in doc.RootElement.EnumerateObject())
                            foreach (JsonProperty p in section.Value.EnumerateObject())
                                values[p.Name] = section.Name == "int" ? p.Value.GetInt32() : p.Value.GetString();
                }
                return values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            dirty = true;
        }

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Get(key, defaultValue);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, defaultValue);
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void Save()
        {
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                w.WriteStartObject("int");
                foreach (KeyValuePair<string, object> kv in Values)
                    if (kv.Value is int i)
                        w.WriteNumber(kv.Key, i);
                w.WriteEndObject();
                w.WriteStartObject("string");
                foreach (KeyValuePair<string, object> kv in Values)
                    if (kv.Value is string s)
                        w.WriteString(kv.Key, s);
                w.WriteEndObject();
                w.WriteEndObject();
            }
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllBytes(FilePath, ms.ToArray());
            dirty = false;
        }
    }
}
