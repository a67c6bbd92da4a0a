/*
 * Handles app-wide UI work: the Android back key closes the current popup or offers to quit from
 * the lobby, a modal loading overlay is shown and hidden with a guard flag, and app pause saves
 * prefs and pauses active gameplay. On resume after a long absence it ends the first session in
 * PlayerDataManager. Static helpers decide whether a seasonal period event is running. Other
 * methods switch off and restore the EventSystem, open the new-song popup once per song-count
 * increase, spawn a short-lived jewel effect and open the share sheet.
 */
using System;


using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using DG.Tweening;

public class UIManager : MonoSingleton<UIManager>
{
    /// <summary>
    /// This guard keeps repeated ShowLoading or HideLoading calls from fading the overlay again.
    /// </summary>
    bool IsModalLoading = false;
    public UIModalLoading modalLoading;
    bool IsAppPause = false;
    /// <summary>
    /// UTC is used so that a time zone or daylight change while paused does not distort the elapsed
    /// time.
    /// </summary>
    DateTime appPauseLastTime = DateTime.UtcNow;

    public InAppPackageData inAppPackageData = new InAppPackageData();
    public bool IsEnableFirebaseFeature = false;
    public bool WatchedADInGamePlay = false;

    public GameObject PrefabGetJewelEffect;

    EventSystem currentEventSystem;
    /// <summary>
    /// The check uses local time against a window in the current year. The start is inclusive and
    /// the end is exclusive, and the window is logged on each call.
    /// </summary>
    public static PeriodEvent GetCurrentPeriodEvent()
    {
        DateTime now = DateTime.Now;
        Debug.Log(string.Format("start : {0}, end : {1}", GetPeriodStartDateTime(PeriodEvent.Christmas), GetPeriodEndDateTime(PeriodEvent.Christmas)));
        if (now >= GetPeriodStartDateTime(PeriodEvent.Christmas) && now < GetPeriodEndDateTime(PeriodEvent.Christmas))
        {
            // 합법적인 이벤트 시작시간이 오면
            return PeriodEvent.Christmas;
        }
        return PeriodEvent.None;
    }

    public static DateTime GetPeriodStartDateTime(PeriodEvent p)
    {
        if (p == PeriodEvent.Christmas)
        {
            return new DateTime(DateTime.Now.Year, 12, 11);
        }
        return DateTime.Now;
    }

    public static DateTime GetPeriodEndDateTime(PeriodEvent p)
    {
        if (p == PeriodEvent.Christmas)
        {
            // The end is midnight after the last listed day, so with the exclusive comparison that
            // whole day still counts as inside the event.
            return new DateTime(DateTime.Now.Year, 12, 30).AddDays(1);
        }
        return DateTime.Now;
    }
    void Start()
    {
        inAppPackageData.Init();
    }

    /// <summary>
    /// On Android, KeyCode.Escape is the back button. The continue-game popup goes to the lobby
    /// instead of closing, other popups close, and with no popup and no scene loading the lobby
    /// opens a quit popup that calls Application.Quit. In the game scene nothing happens.
    /// </summary>
    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (MonoSingleton<PopupManager>.Inst.CurrentPopupType != PopupType.None && MonoSingleton<PopupManager>.Inst.CurrentPopup != null)
                {
                    if (MonoSingleton<PopupManager>.Inst.CurrentPopupType == PopupType.PopupContinueGame)
                    {
                        var popupContinueGame = MonoSingleton<PopupManager>.Inst.CurrentPopup as UIPopupContinueGame;
                        if (popupContinueGame)
                        {
                            popupContinueGame.OnPressButtonGotoLobby();
                        }
                    }
                    else
                    {
                        MonoSingleton<PopupManager>.Inst.CurrentPopup.OnEventClose();
                    }
                }
                else if (!MonoSingleton<SceneControlManager>.Inst.IsLoadingScene)
                {
                    if (MonoSingleton<SceneControlManager>.Inst.CurrentSceneType == SceneType.Lobby)
                    {
                        MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupQuitGame, Application.Quit);
                    }
                    else if (MonoSingleton<SceneControlManager>.Inst.CurrentSceneType == SceneType.Game)
                    {
                    }
                }
            }
        }
    }

    public void ShowLoading()
    {
        if (!IsModalLoading)
        {
            IsModalLoading = true;
            modalLoading.FadeIn();
        }
    }

    public void HideLoading()
    {
        if (IsModalLoading)
        {
            IsModalLoading = false;
            modalLoading.FadeOut();
        }
    }

    /// <summary>
    /// When pausing, the time is recorded, prefs are saved and active gameplay is paused. On
    /// resume, an absence of at least SessionTimeMinute, for example 45 of 30 minutes, sets
    /// IsFirstSession to false, while 10 minutes leaves it unchanged. IsAppPause ignores a resume
    /// with no recorded pause.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            IsAppPause = true;
            appPauseLastTime = DateTime.UtcNow;
            PlayerPrefsX.Save();
            if (MonoSingleton<SceneControlManager>.Inst.CurrentSceneType == SceneType.Game && MonoSingleton<GameManager>.Inst.isPlaying)
            {
                MonoSingleton<GameManager>.Inst.PauseGame();
            }
        }
        else
        {
            if (IsAppPause)
            {
                IsAppPause = false;

                var currentUtcTime = DateTime.UtcNow;
                var elapsedTime = (currentUtcTime - appPauseLastTime);
                if (elapsedTime.TotalMinutes >= MonoSingleton<PlayerDataManager>.Inst.SessionTimeMinute)
                {
                    MonoSingleton<PlayerDataManager>.Inst.IsFirstSession = false;
                }
            }
        }
    }

    void OnApplicationQuit()
    {
        PlayerPrefsX.Save();
    }

    public void DisableEventSystem()
    {
        if (EventSystem.current)
        {
            // The instance is remembered so that EnableEventSystem turns the same one back on
            // later.
            currentEventSystem = EventSystem.current;
            EventSystem.current.enabled = false;
        }
    }

    public void EnableEventSystem()
    {
        if (currentEventSystem)
        {
            currentEventSystem.enabled = true;
        }
    }

    /// <summary>
    /// This only runs while the lobby flag is set and the saved song count is below the current
    /// count. The new count is saved and the flag cleared before the search, so the popup opens
    /// only if some song has Tag 1, and the check does not repeat until the flag is set again and
    /// the count grows.
    /// </summary>
    public bool CheckNewSongUpdated()
    {
        if (SceneLobby.OpenPopupUpdatedSong && PlayerPrefs.GetInt("PrevSongCount", 0) < MonoSingleton<SongData>.Inst.dicMusic.Count)
        {
            PlayerPrefs.SetInt("PrevSongCount", MonoSingleton<SongData>.Inst.dicMusic.Count);
            SceneLobby.OpenPopupUpdatedSong = false;

            foreach(Music music in MonoSingleton<SongData>.Inst.dicMusic.Values)
            {
                if(music.Tag == 1)
                {
                    MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNewSong);
                    return true;

                }
            }
        }
        return false;
    }


    public void ShowGetJewelEffect(Transform parent, Vector3 localPosition)
    {
        GameObject go = GameObject.Instantiate(PrefabGetJewelEffect);
        if (go)
        {
            // Passing false keeps the prefab's local transform under the new parent, and the
            // effect is destroyed after 0.5 seconds.
            go.transform.SetParent(parent, false);
            go.transform.localPosition = localPosition;

            GameObject.Destroy(go, 0.5f);
        }
    }

    public void OnShareWithFriends()
    {
        string shareTitle = "https://go.onelink.me/YOUR_ONELINK_ID";

        // The quest is credited before the share sheet opens, whatever the user does in the share
        // sheet.
        MonoSingleton<QuestManager>.Inst.ClearQuest(QuestClearType.SHARE_WITH_FRIENDS, 1);
        NativeShare.ShareText(shareTitle, MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("INVITE_FRIENDS_TEXT"), MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("SHARE_CHOOSER_TEXT"));
    }

}
