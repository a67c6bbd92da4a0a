// Stand-in for the Facebook SDK (Facebook.Unity): logs what it is asked; Init completes on the next frame.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        static FB()
        {
            EngineHost.ResetHooks += () => IsInitialized = false;
        }

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// onHideUnity is ignored here; the Facebook SDK calls it when its own dialogs hide or show
        /// the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            Debug.Log("FB.Init");
            PluginLoop.Post(() =>
            {
                IsInitialized = true;
                onInitComplete();
            });
        }

        public static void ActivateApp()
        {
            Debug.Log("FB.ActivateApp");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string text = "FB.LogAppEvent " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : string.Empty);
            if (parameters != null)
                foreach (KeyValuePair<string, object> pair in parameters)
                    text += " " + pair.Key + "=" + pair.Value;
            Debug.Log(text);
        }
    }
}
