/*
 * Holds app version fields, defaulting both version strings to 1.0.0 and the number to 100000.
 */
using UnityEngine;

public class ConfigJson
{
    public string AppContentVersion;
    public string AppVersion;
    public int AppVersionCode;
    public int AppVersionNumber;

    public ConfigJson()
    {
        AppVersion = AppContentVersion = "1.0.0";
        AppVersionNumber = 100000;
    }
}
