/// <summary>
/// Cross-promotion image kinds; each name prefixes the saved key of its cached file name.
/// </summary>
public enum FFXPMSource
{
    Icon,
    Banner,
    Popup,
    Message,
}
