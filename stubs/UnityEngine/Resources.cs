// Stand-in for Unity's Resources (engine not on this machine): reads Application.dataPath/Resources; prefabs come
// from the host (EngineHost.RegisterPrefab).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        static Resources()
        {
            EngineHost.ResetHooks += cache.Clear;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (typeof(GameObject).IsAssignableFrom(systemTypeInstance) || systemTypeInstance == typeof(Object))
            {
                GameObject prefab = EngineHost.LoadPrefab(path);
                if (prefab != null || systemTypeInstance != typeof(Object))
                    return prefab;
            }
            else if (typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                GameObject prefab = EngineHost.LoadPrefab(path);
                return prefab != null ? prefab.GetComponent(systemTypeInstance) : null;
            }
            string key = systemTypeInstance.FullName + ":" + path;
            Object cached;
            if (cache.TryGetValue(key, out cached) && cached != null)
                return cached;
            Object asset = LoadFile(path, systemTypeInstance);
            if (asset != null)
            {
                asset.name = Path.GetFileName(path);
                cache[key] = asset;
            }
            return asset;
        }

        static Object LoadFile(string path, Type type)
        {
            string file = Path.Combine(Application.dataPath, "Resources", path);
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && File.Exists(file + ".json"))
            {
                var so = (ScriptableObject)Activator.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file + ".json"), so);
                ScriptableObject.SendMessage(so, "Awake");
                ScriptableObject.SendMessage(so, "OnEnable");
                return so;
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string ext in textExtensions)
                {
                    if (File.Exists(file + ext))
                        return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file + ext));
                }
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Application.dataPath, "Resources", path);
            if (!Directory.Exists(dir))
                return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Select(f => Path.Combine(path, Path.GetRelativePath(dir, Path.ChangeExtension(f, null))).Replace('\\', '/'))
                .Distinct().OrderBy(p => p, StringComparer.Ordinal)
                .Select(p => Load(p, typeof(T)) as T).Where(a => a != null).ToArray();
        }
    }
}
