// Stand-in for Unity's Application and SystemInfo (engine not on this machine). The game is an Android build, so it
// reports Android; the host sets the folders, the language and the network state.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        static string persistentPath;

        public static bool QuitRequested;

        static Application()
        {
            EngineHost.ResetHooks += () =>
            {
                QuitRequested = false;
                targetFrameRate = 60;
                internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            };
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static bool isMobilePlatform
        {
            get { return true; }
        }

        public static string dataPath { get; set; }

        // Setting it makes PlayerPrefs read the prefs file of the new folder at their next use.
        public static string persistentDataPath
        {
            get { return persistentPath; }
            // Unity's persistentDataPath cannot be set; here the host sets it, trailing slashes
            // and backslashes are trimmed and the folder is created.
            set
            {
                persistentPath = value.TrimEnd('/', '\\');
                Directory.CreateDirectory(persistentPath);
                PlayerPrefs.HostReload();
            }
        }

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        /// <summary>
        /// Starts at 60 and is reset to 60; Unity's default is -1, the platform's own rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = 60;

        public static string identifier => "com.example.game";

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            // Only logs and sets QuitRequested for the host to see; Unity's Quit ends the player.
            QuitRequested = true;
        }

        // Answers in the next frame, as the device answers later than the call.
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback)
        {
            PluginLoop.Post(() => callback(SystemInfo.deviceUniqueIdentifier, true, ""));
            return true;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => "local-device-0001";

        public static string deviceModel
        {
            get { return "Stand-in device"; }
        }

        public static string operatingSystem
        {
            get { return "Android (stand-in on " + Environment.OSVersion + ")"; }
        }
    }
}
