using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Changes scenes: hides the current SceneClass, loads the scene named after the SceneType and
/// shows the new one. Kept across scene loads.
/// </summary>
public class SceneControlManager : MonoSingleton<SceneControlManager>
{
    /// <summary>
    /// Set by SceneClass.Awake.
    /// </summary>
    public SceneClass CurrentScene { get; set; }
    public SceneType CurrentSceneType { get; set; }
    /// <summary>
    /// The type the previous LoadScene loaded; None until a second LoadScene.
    /// </summary>
    public SceneType OldSceneType { get; private set; }
    public bool IsLoadingScene { get; private set; }

    SceneType loadedSceneType = SceneType.None;

    public override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }

    public void LoadScene(SceneType type, SceneChangeEffect effect = SceneChangeEffect.None)
    {
        StartCoroutine(ProcessLoadScene(type, effect));
    }

    IEnumerator ProcessLoadScene(SceneType type, SceneChangeEffect effect)
    {
        IsLoadingScene = true;
        if (effect == SceneChangeEffect.Loading)
        {
            MonoSingleton<UIManager>.Inst.ShowLoading();
        }

        // Both hide hooks run while the old scene's objects still exist.
        if (CurrentScene)
        {
            CurrentScene.OnSceneHideStart();
            CurrentScene.OnSceneHideEnd();
        }

        // The load happens at the end of a frame, and the new scene's Awake sets CurrentScene;
        // two frames cover a call made between frames as well.
        SceneManager.LoadScene(type.ToString());
        yield return null;
        yield return null;

        OldSceneType = loadedSceneType;
        loadedSceneType = type;
        CurrentSceneType = type;
        if (effect == SceneChangeEffect.Loading)
        {
            MonoSingleton<UIManager>.Inst.HideLoading();
        }
        IsLoadingScene = false;

        CurrentScene.StartCoroutine(CurrentScene.OnSceneShow());
    }
}
