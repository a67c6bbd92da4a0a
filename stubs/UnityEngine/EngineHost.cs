// Host interface of the engine stand-in (not part of Unity's API): the frame loop, scene builders and prefabs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static GameObject prefabHolder;
        internal static string pendingScene;

        public static event Action ResetHooks;
        public static event Action<float> TweenStep;

        // Exceptions thrown by game code during lifecycle calls and coroutines (logged and passed over, as Unity does).
        public static readonly List<Exception> Errors = new List<Exception>();

        public static void Reset()
        {
            Engine.Clear();
            scenes.Clear();
            prefabs.Clear();
            prefabHolder = null;
            pendingScene = null;
            Time.Reset();
            Errors.Clear();
            ResetHooks?.Invoke();
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        internal static bool HasScene(string name) => scenes.ContainsKey(name);

        public static void LoadFirstScene(string name) => scenes[name]();

        /// <summary>
        /// Unity keeps prefabs as assets outside any scene, but here each prefab is a scene object
        /// parented under one inactive holder flagged HideAndDontSave, so its activeInHierarchy is
        /// false and RootObjects leaves the holder out.
        /// </summary>
        public static GameObject CreatePrefab(string name)
        {
            if (!prefabHolder)
            {
                prefabHolder = new GameObject("Prefabs") { hideFlags = HideFlags.HideAndDontSave };
                prefabHolder.SetActive(false);
            }
            var prefab = new GameObject(name);
            prefab.transform.SetParent(prefabHolder.transform, false);
            return prefab;
        }

        public static void RegisterPrefab(string resourcesPath, GameObject prefab) => prefabs[resourcesPath] = prefab;

        public static GameObject LoadPrefab(string resourcesPath) => prefabs.TryGetValue(resourcesPath, out GameObject p) ? p : null;

        public static IEnumerable<GameObject> RootObjects
        {
            get
            {
                var list = new List<GameObject>();
                foreach (Transform t in Engine.roots)
                    if (t.gameObject != prefabHolder)
                        list.Add(t.gameObject);
                return list;
            }
        }

        public static void Step()
        {
            // Time advances by a fixed step of 1/targetFrameRate seconds, or 1/60 when no rate
            // above zero is set, so at 30 frames per second deltaTime is about 0.0333 whatever
            // real time passed; Unity's deltaTime instead follows the measured frame time.
            double dt = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            Engine.gameTime += dt;
            Time.deltaTime = (float)dt;
            Time.time = (float)Engine.gameTime;
            Time.frameCount++;
            Engine.RunStarts();
            Engine.RunUpdates();
            TweenStep?.Invoke(Time.deltaTime);
            Engine.RunCoroutines();
            Engine.RunPendingDestroys();
            Engine.behaviours.RemoveAll(mb => mb.destroyed);
            if (pendingScene != null)
                LoadPendingScene();
        }

        public static void Run(float seconds)
        {
            double end = Engine.gameTime + seconds - 1e-6;
            while (Engine.gameTime < end && !Application.QuitRequested)
                Step();
        }

        static void LoadPendingScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (Transform root in Engine.roots.ToArray())
            {
                GameObject go = root.gameObject;
                if (!go.dontDestroyOnLoad && (go.hideFlags & HideFlags.DontSave) != HideFlags.DontSave)
                    Engine.DestroyNow(go);
            }
            Engine.behaviours.RemoveAll(mb => mb.destroyed);
            scenes[name]();
        }

        public static void SendMessageToAll(string method, object arg)
        {
            foreach (MonoBehaviour mb in Engine.behaviours.ToArray())
                if (!mb.destroyed && mb.go.activeInHierarchy)
                    Engine.Call(mb, method, arg);
        }
    }
}
