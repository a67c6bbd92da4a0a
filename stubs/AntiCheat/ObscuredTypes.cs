// Stand-in for Anti-Cheat Toolkit's CodeStage.AntiCheat.ObscuredTypes: ObscuredInt holds a plain int,
// ObscuredPrefs keeps values in PlayerPrefs (no encryption here).
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Reads run no tamper check here, unlike the real ObscuredInt, which can report in-memory
    /// edits to its cheat detector.
    /// </summary>
    public struct ObscuredInt
    {
        private int value;

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt { value = value };
        }

        public static implicit operator int(ObscuredInt obscured)
        {
            return obscured.value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    // Same storage as PlayerPrefsX.
    public static class ObscuredPrefs
    {
        public static bool GetBool(string key, bool defaultValue = false) => PlayerPrefsX.GetBool(key, defaultValue);
        public static void SetBool(string key, bool value) => PlayerPrefsX.SetBool(key, value);
        public static int GetInt(string key, int defaultValue = 0) => PlayerPrefs.GetInt(key, defaultValue);
        public static void SetInt(string key, int value) => PlayerPrefs.SetInt(key, value);
        public static string GetString(string key, string defaultValue = "") => PlayerPrefs.GetString(key, defaultValue);
        public static void SetString(string key, string value) => PlayerPrefs.SetString(key, value);
    }
}
