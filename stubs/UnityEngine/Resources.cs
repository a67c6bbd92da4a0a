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
        /// <summary>
        /// Unity also reads .bytes, .csv, .xml and more as TextAsset; this stub reads only these
        /// two, .txt first.
        /// </summary>
        static readonly string[] textExtensions = { ".txt", ".json" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        static Resources()
        {
            EngineHost.ResetHooks += cache.Clear;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == typeof(GameObject))
                return EngineHost.LoadPrefab(path);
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
            // Unlike Unity, which reads its own .asset files, a ScriptableObject comes here only
            // from JSON, with Awake and OnEnable called by hand.
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && File.Exists(file + ".json"))
            {
                var so = (ScriptableObject)Activator.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file + ".json"), so);
                Engine.Call(so, "Awake");
                Engine.Call(so, "OnEnable");
                return so;
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string ext in textExtensions)
                {
                    if (File.Exists(file + ext))
                        return new TextAsset { text = File.ReadAllText(file + ext) };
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
