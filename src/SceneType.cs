/// <summary>
/// Each name is also the name of its scene.
/// </summary>
public enum SceneType
{
    None,
    FirstLoad,
    Lobby,
    Game,
}
