using UnityEngine;

/// <summary>
/// App-wide settings. ConfigData keeps ConfigJson's defaults until LoadConfigData reads
/// Resources "Config".
/// </summary>
public static class GlobalSetting
{
    public static int FPS = 60;

    public static ConfigJson ConfigData = new ConfigJson();

#if UNITY_ANDROID
    public static StoreMarket storeMarket = StoreMarket.GooglePlay;
#else
    public static StoreMarket storeMarket = StoreMarket.AppStore;
#endif

    public static void LoadConfigData()
    {
        TextAsset config = Resources.Load<TextAsset>("Config");
        JsonUtility.FromJsonOverwrite(config.text, ConfigData);
    }
}
