// Stand-in for the PlayerPrefsX script (global namespace): ints, bools, strings and int/bool arrays over PlayerPrefs.
// Arrays are kept as comma-separated text.
using System;
using UnityEngine;

public static class PlayerPrefsX
{
    public static bool GetBool(string key, bool defaultValue = false)
    {
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static string GetString(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    // When nothing is saved under the key: defaultSize elements of defaultValue.
    public static int[] GetIntArray(string key, int defaultValue = 0, int defaultSize = 0)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            int[] result = new int[defaultSize];
            Array.Fill(result, defaultValue);
            return result;
        }
        string text = PlayerPrefs.GetString(key, string.Empty);
        return text.Length == 0 ? new int[0] : Array.ConvertAll(text.Split(','), int.Parse);
    }

    public static void SetIntArray(string key, int[] value)
    {
        PlayerPrefs.SetString(key, string.Join(",", value));
    }

    public static bool[] GetBoolArray(string key)
    {
        return Array.ConvertAll(GetIntArray(key), v => v == 1);
    }

    public static void SetBoolArray(string key, bool[] value)
    {
        SetIntArray(key, Array.ConvertAll(value, v => v ? 1 : 0));
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
