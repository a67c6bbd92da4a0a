using System;
using UnityEngine;
using System.Collections;

public class SceneFirstLoad : SceneClass
{
    void Start()
    {
        MonoSingleton<SceneControlManager>.Inst.CurrentSceneType = SceneType.FirstLoad;

        SetFirst();

        StartCoroutine(ShowTitle());
    }

    void SetFirst()
    {
        Application.targetFrameRate = GlobalSetting.FPS;

        GlobalSetting.LoadConfigData();
        MonoSingleton<FFCrossPromotion>.Inst.LoadData();
        
        if(PlayerPrefsX.GetInt(MonoSingleton<AppEventManager>.Inst.KEY_W_Date, 0) == 0)
        {
            PlayerPrefsX.SetInt(MonoSingleton<AppEventManager>.Inst.KEY_W_Date, Utils.ConvertToTimestamp(DateTime.UtcNow));
        }
    }

    IEnumerator ShowTitle()
    {
        // 로딩에 걸리는 시간 임의로 대기.
        yield return new WaitForSeconds(3);
        MonoSingleton<SceneControlManager>.Inst.LoadScene(SceneType.Lobby);

#if UNITY_ANDROID
        if (Application.platform == RuntimePlatform.Android && PlayerPrefs.GetInt("FirstGoogleLogin", 0) == 0)
        {
            PlayerPrefs.SetInt("FirstGoogleLogin", 1);
            MonoSingleton<GPGSManager>.Inst.Login();
        }
#endif
    }
}
