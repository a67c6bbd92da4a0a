/*
 * Base for scene scripts: Awake registers the instance as SceneControlManager's current scene, so
 * overrides must call base.Awake; the show hook waits one frame and the hide hooks do nothing.
 */
using System.Collections;
using UnityEngine;

public class SceneClass : MonoBehaviour
{
    public bool DontDestroyAtSceneChange = false;

    public virtual void Awake()
    {
        MonoSingleton<SceneControlManager>.Inst.CurrentScene = this;
    }

    public virtual IEnumerator OnSceneShow()
    {
        yield return null;
    }

    public virtual void OnSceneHideStart()
    {
    }

    public virtual void OnSceneHideEnd()
    {
    }
}
