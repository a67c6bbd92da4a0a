using UnityEngine;

/// <summary>
/// Tells whether the device is online before a store purchase or an ad is asked for.
/// </summary>
public class IRVManager : MonoSingleton<IRVManager>
{
    public enum NetworkStatus
    {
        Online,
        Offline,
    }

    public NetworkStatus CurrentNetStatus
    {
        get
        {
            return Application.internetReachability == NetworkReachability.NotReachable ? NetworkStatus.Offline : NetworkStatus.Online;
        }
    }
}
