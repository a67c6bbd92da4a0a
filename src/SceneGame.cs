/*
 * Game scene that instantiates the pool prefab on Awake after registering itself, sends funnel
 * step 3 and hides the banner ad on show, and destroys the pool copy when hiding ends.
 */
using System.Collections;
using UnityEngine;

public class SceneGame : SceneClass
{
    GameObject ObjPoolGame;

    public GameObject PrefabGamePool;

    public override void Awake()
    {
        base.Awake();
        ObjPoolGame = Instantiate(PrefabGamePool);
    }

    public override IEnumerator OnSceneShow()
    {
        MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel(3);
        MonoSingleton<AdNetworkManager>.Inst.HideBanner();
        return base.OnSceneShow();
    }

    public override void OnSceneHideEnd()
    {
        if (ObjPoolGame)
            Destroy(ObjPoolGame);
    }
}
