/// <summary>
/// Store targets; GlobalSetting picks GooglePlay on Android builds and AppStore otherwise.
/// </summary>
public enum StoreMarket
{
    GooglePlay,
    AppStore,
}
