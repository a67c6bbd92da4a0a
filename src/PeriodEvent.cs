/// <summary>
/// The values index the replacement sprites (value - 1) and the event products; the name is part
/// of a saved key.
/// </summary>
public enum PeriodEvent
{
    None = 0,
    Christmas = 1,
}
