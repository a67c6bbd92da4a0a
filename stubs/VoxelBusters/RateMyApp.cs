// Stand-in for VoxelBusters Native Plugins' RateMyApp: logs the rating dialog it is asked to show.
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public class RateMyAppSettings
    {
    }

    public class UtilitySettings
    {
        public RateMyAppSettings RateMyApp { get; } = new RateMyAppSettings();
    }

    public static class NPSettings
    {
        public static UtilitySettings Utility { get; } = new UtilitySettings();
    }

    public class RateMyApp
    {
        public void ShowDialog(string title, string message, string rateButtonText, string dontAskButtonText)
        {
            Debug.Log("RateMyApp dialog: " + title + " / " + message + " [" + rateButtonText + "] [" + dontAskButtonText + "]");
        }
    }
}

namespace VoxelBusters.NativePlugins.Internal
{
    public interface IUtilityPlatform
    {
        RateMyApp CreateRateMyApp(RateMyAppSettings settings);
    }

    public class UtilityAndroid : IUtilityPlatform
    {
        public RateMyApp CreateRateMyApp(RateMyAppSettings settings)
        {
            return new RateMyApp();
        }
    }
}
