/*
 * Lobby scene whose OnSceneShow runs the entry logic each time the lobby appears. It runs the GDPR
 * check once and sets OpenPopupUpdatedSong when the stored app version differs on the first scene.
 * It then either handles a return from the game scene or plays the lobby sound and opens the
 * popups and banner. A static sceneLoadCount, counted after each show, survives scene reloads and
 * lets the return-from-game popups fire only once.
 */
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class SceneLobby : SceneClass
{
    public UILobby uiLobby;

    private readonly string KEY_GDPR_NOTICE = "GDPRNotice";

    public static bool OpenPopupUpdatedSong = false;

    private static int sceneLoadCount;

    public void Start()
    {
    }

    public override void OnSceneHideStart()
    {
        base.OnSceneHideStart();
    }

    /// <summary>
    /// This override has no yield, so its body runs as soon as it is called, and only the base
    /// enumerator is left for the caller to step.
    /// </summary>
    public override IEnumerator OnSceneShow()
    {
        // CheckGDPRNotice stores 1 right after the check, so the check runs only while the key is
        // unset.
        if (PlayerPrefsX.GetInt(KEY_GDPR_NOTICE, 0) == 0)
        {
            Dorteria.GDPR.PopupDorteriaGDPR.Instance.CheckGDPR(MonoSingleton<PlayerDataManager>.Inst.IsFirstPlayer, GlobalSetting.storeMarket.ToString(), GlobalSetting.ConfigData.AppVersion);
            CheckGDPRNotice();
        }

        if(MonoSingleton<SceneControlManager>.Inst.OldSceneType == SceneType.None)
        {
            string SavedAppVersion = PlayerPrefs.GetString("PrevAppVersion", string.Empty);
            if (SavedAppVersion == string.Empty || SavedAppVersion != GlobalSetting.ConfigData.AppVersion)
            {
                OpenPopupUpdatedSong = true;
            }

            PlayerPrefs.SetString("PrevAppVersion", GlobalSetting.ConfigData.AppVersion);
        }

        if (MonoSingleton<SceneControlManager>.Inst.OldSceneType == SceneType.Game)
        {
            MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel(6);

            // A count of 1 means exactly one earlier lobby show. Launch shows the lobby and moves
            // the count from 0 to 1, so the first return from a game sees 1 and later returns see
            // 2 or more.
            if (sceneLoadCount == 1)
            {
                MonoSingleton<PlayerDataManager>.Inst.CheckKorThanksGivingDayPopup();

                if (UIManager.GetCurrentPeriodEvent() == PeriodEvent.Christmas && !PlayerDataManager.AlreadyBuyPeriodEventPack(PeriodEvent.Christmas))
                {
                    MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupBuyPeriodEventPackChristmas);
                }
            }
        }
        else
        {
            MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel(1);

            if(UIManager.GetCurrentPeriodEvent() == PeriodEvent.Christmas)
            {
                SoundSFX.Play(SFXIndex.LobbySignalChristmas);
            }
            else
            {
                SoundSFX.Play(SFXIndex.LobbySignal);
            }
            
            // The daily quest popup opens only when CheckNewSongUpdated returns false.
            if (MonoSingleton<UIManager>.Inst.CheckNewSongUpdated() == false)
            {
                MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupDailyQuest);
            }

            if (MonoSingleton<PlayerDataManager>.Inst.GetDailyBonusRemainCount() > 0)
            {
                MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupDailyBonus);
            }

            if(UIManager.GetCurrentPeriodEvent() == PeriodEvent.Christmas && !PlayerDataManager.AlreadyBuyPeriodEventPack(PeriodEvent.Christmas))
            {
                MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupBuyPeriodEventPackChristmas);
            }

            MonoSingleton<AdNetworkManager>.Inst.ShowBanner();
        }

        ++sceneLoadCount;

        MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADPrompt(AppEventManager.AdPlacement.Song_Unlock);
        
        return base.OnSceneShow();
    }

    void CheckGDPRNotice()
    {
        PlayerPrefsX.SetInt(KEY_GDPR_NOTICE, 1);
    }
}
