/// <summary>
/// How a rewarded ad ended, handled by AdNetworkManager.HandleShowResult.
/// </summary>
public enum AdNetworkState
{
    Rewarded,
    Closed,
    Failed,
}
