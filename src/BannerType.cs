/// <summary>
/// Banner kinds; each name is a prefab under Resources "Banner/" that BannerManager loads.
/// </summary>
public enum BannerType
{
    QuestProgress,
}
