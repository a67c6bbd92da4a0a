// Stand-in for Unity's PlayerPrefs (engine not on this machine): kept in prefs.json under Application.persistentDataPath,
// read at first use, written on Save and when the process ends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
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
        public static void HostReload()
        {
            values = null;
            dirty = false;
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null)
                    return values;
                string path = FilePath;
                values = new Dictionary<string, object>();
                if (File.Exists(path))
                {
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                    {
                        foreach (JsonProperty section in doc.RootElement.EnumerateObject())
                        {
                            foreach (JsonProperty p in section.Value.EnumerateObject())
                            {
                                if (section.Name == "int")
                                    values[p.Name] = p.Value.GetInt32();
                                else if (section.Name == "float")
                                    values[p.Name] = p.Value.GetSingle();
                                else
                                    values[p.Name] = p.Value.GetString();
                            }
                        }
                    }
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

        public static void SetFloat(string key, float value)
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

        public static float GetFloat(string key, float defaultValue = 0f)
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

        public static void DeleteKey(string key)
        {
            dirty |= Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
            dirty = true;
        }

        public static void Save()
        {
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (string section in new[] { "int", "float", "string" })
                {
                    w.WriteStartObject(section);
                    foreach (KeyValuePair<string, object> kv in Values)
                    {
                        if (kv.Value is int i && section == "int")
                            w.WriteNumber(kv.Key, i);
                        else if (kv.Value is float f && section == "float")
                            w.WriteNumber(kv.Key, f);
                        else if (kv.Value is string s && section == "string")
                            w.WriteString(kv.Key, s);
                    }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllBytes(FilePath, ms.ToArray());
            dirty = false;
        }
    }
}
