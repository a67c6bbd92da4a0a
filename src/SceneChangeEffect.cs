/// <summary>
/// Loading shows UIManager's loading overlay while the scene changes.
/// </summary>
public enum SceneChangeEffect
{
    None,
    Loading,
}
