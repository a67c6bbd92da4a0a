/*
 * Loads the player's saved progress and settings when the component starts, keeps the jewel
 * balance and selected tile in memory, and decides when a game result should show an interstitial
 * ad. Start reads prefs, raises the tile index once, saves the first-play flag, and resolves the
 * country code from prefs or a web lookup. It also fills option values from the DataSheet
 * resource. The jewel and tile methods write each change back to prefs at once, and jewel changes
 * are reported to AppEventManager after the balance before the change is stored in its shared temp
 * box. The daily bonus keeps its last claim time and remaining count in ObscuredPrefs:
 * GetDailyBonusRemainCount resets the count on a new day and RecvDailyBonus spends one claim.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;
using Dorteria.GDPR;
using Facebook.Unity;
using UnityEngine;

public class PlayerDataManager : MonoSingleton<PlayerDataManager>
{
    /// <summary>
    /// These are pref key strings, so renaming one leaves data saved under the old key unread.
    /// </summary>
    private readonly string KEY_DEVICE_ID = "Device";
    private readonly string KEY_JEWEL = "JewelCount";
    private readonly string KEY_TILE_INDEX = "TileIndex";
    private readonly string KEY_OPTION_SOUND_EFFECT = "SoundEffect";
    private readonly string KEY_FIRST_PLAY = "FirstPlay";
    private readonly string KEY_PLAY_COUNT = "PlayCount";
    public readonly string KEY_IS_TUTORIAL_SHOWN = "IsTutorialShown";
    private readonly string KEY_IS_UNLOCK_AFTER_DAY1 = "IsUnlockAfterDay1";
    private readonly string KEY_VIP = "VIP";

    /// <summary>
    /// This is set in UTC when the component instance is created, not when Start runs.
    /// </summary>
    public readonly DateTime AppLaunchTime = DateTime.UtcNow;

    private string deviceID = string.Empty;

    /// <summary>
    /// ObscuredInt keeps the value encoded in memory and converts implicitly to and from int
    /// through the properties below.
    /// </summary>
    private ObscuredInt jewelCount;
    private ObscuredInt tileIndex;

    public int TotalPlayCount;
    private bool isUnlockAfterDay1;
    public bool ShowNewBadge;

    [HideInInspector]
    public bool VIP;

    public bool IsOnSoundEffect = true;

    /// <summary>
    /// The default is replaced in Start from the saved first-play flag, and it stays true for the
    /// whole first launch.
    /// </summary>
    public bool IsFirstPlayer = true;
    public bool IsFirstSession = true;
    /// <summary>
    /// UIManager compares how long the app was paused against this value, and a pause of 30 or more
    /// minutes sets IsFirstSession to false.
    /// </summary>
    public readonly int SessionTimeMinute = 30; // 30분

    public bool IsFirstPlayBySession = true;

    /// <summary>
    /// CheckInterstitalAD compares this against the current threshold and sets it back to 0 when a
    /// non-forced ad becomes due.
    /// </summary>
    public int PlayCountForInterstitialAd = 0;
    /// <summary>
    /// This is the position in whichever threshold array applies, and it moves forward one step
    /// after each non-forced ad. All three arrays have three entries, so it cycles 0, 1, 2, 0.
    /// </summary>
    private int interstitalAdIndex = 0;

    private int[] interstitialAdCheckPlayCountForFirstPlay = new int[]
    {
        3, 3, 3
    };

    /// <summary>
    /// These are the play counts needed between ads for returning players. With {2, 3, 2}, ads come
    /// due after 2, then 3, then 2 counted plays, and then the cycle repeats.
    /// </summary>
    private int[] interstitialAdCheckPlayCount = new int[]
    {
        2, 3, 2
    };

    /// <summary>
    /// With every entry at 1, an ad is due after each counted play in countries that are not on the
    /// exception list.
    /// </summary>
    private int[] interstitialAdCheckPlayCountForSelectedCountry = new int[]
    {
        1, 1, 1
    };

    /// <summary>
    /// This is set when an ad was due but not loaded, so the next CheckInterstitalAD tries again
    /// without checking the count or moving the index.
    /// </summary>
    private bool forceInterstitial = false;
    /// <summary>
    /// This is only computed in Start from a saved country code, so a code fetched during the
    /// current launch first takes effect on a later launch.
    /// </summary>
    private bool selectedCountryForInterstitial = false;
    private string CountryCode = string.Empty;

    /// <summary>
    /// LoadDataSheetOption fills this map. Dictionary.Add throws if the sheet has two rows with the
    /// same key.
    /// </summary>
    public Dictionary<string, string> dicOptions = new Dictionary<string, string>();

    /// <summary>
    /// There are two rewards per day, and the array length is also the number of daily bonus claims
    /// allowed.
    /// </summary>
    [NonSerialized]
    public int[] dailyBonusRewardJewelCounts = new int[2];

    [NonSerialized]
    public int dailyQuestAllClearRewardJewelCount = 0;

    public int JewelCount
    {
        get { return jewelCount; }
        private set { jewelCount = value; }
    }

    public int TileIndex
    {
        get { return tileIndex; }
        private set { tileIndex = value; }
    }

    /// <summary>
    /// A saved country code in this list keeps the regular or first-play thresholds instead of the
    /// every-play ones.
    /// </summary>
    private readonly List<string> listExceptCountryCode = new List<string>
    {
        "KR",
        "JP",
        "US",
        "SG",
        "TH"
    };

    void Start()
    {
        // Defaults are 0 jewels and tile index 1 when nothing is saved yet.
        JewelCount = PlayerPrefsX.GetInt(KEY_JEWEL, 0);
        TileIndex = PlayerPrefsX.GetInt(KEY_TILE_INDEX, 1);
        Debug.Log("saved TileIndex : " + TileIndex);

        // 20타일을 29타일로 변경했으니 한 번만 올린다.
        if (PlayerPrefs.GetInt("ConvertedTileIndex", 0) == 0)
        {
            // The flag stays at 1 afterwards, so the increment runs only on the first launch that
            // finds it unset. On a fresh install this moves the default tile index from 1 to 2.
            PlayerPrefs.SetInt("ConvertedTileIndex", 1);
            TileIndex++;
            PlayerPrefsX.SetInt(KEY_TILE_INDEX, TileIndex);
        }

        VIP = ObscuredPrefs.GetBool(KEY_VIP);

        IsOnSoundEffect = PlayerPrefsX.GetBool(KEY_OPTION_SOUND_EFFECT, true);
        // This needs SoundManager.Instance to exist already when this Start runs.
        SoundManager.Instance.offTheSFX = !IsOnSoundEffect;

        TotalPlayCount = PlayerPrefsX.GetInt(KEY_PLAY_COUNT, 0);

        // The flag defaults to 1 when it was never saved, so a fresh install counts as a first
        // player. MarkFirstPlay then saves 0, so the next launch reads false.
        IsFirstPlayer = ((PlayerPrefsX.GetInt(KEY_FIRST_PLAY, 1) == 1) ? true : false);
        IsFirstSession = IsFirstPlayer;
        
        MarkFirstPlay();

        // A first player always runs the web lookup. A returning player reuses the saved code and
        // only runs the lookup when that code is empty.
        if (IsFirstPlayer)
        {
            StartCoroutine(waitCheckCountryCode());
        }
        else
        {
            selectedCountryForInterstitial = false;
            CountryCode = PlayerPrefsX.GetString("CountryCode", string.Empty);
            if (string.IsNullOrEmpty(CountryCode))
            {
                StartCoroutine(waitCheckCountryCode());
            }
            else
            {
                if (!listExceptCountryCode.Contains(CountryCode))
                {
                    selectedCountryForInterstitial = true;
                }
            }
        }

        isUnlockAfterDay1 = PlayerPrefsX.GetBool(KEY_IS_UNLOCK_AFTER_DAY1, false);

        // 앱 버전이 바뀐 뒤 첫 로그인
        string lastPlayedAppVersionName = PlayerPrefs.GetString("LastPlayedVersion", string.Empty);
        // An empty stored version also counts as different, so the badge shows on a fresh install
        // and on the first launch after each version change.
        if (lastPlayedAppVersionName != GlobalSetting.ConfigData.AppVersion)
        {
            ShowNewBadge = true;
            PlayerPrefs.SetString("LastPlayedVersion", GlobalSetting.ConfigData.AppVersion);
        }

        // Once the account age reaches 1 or more, the unlock is saved and later launches skip this
        // check.
        if (!isUnlockAfterDay1 && AppEventCommonParameters.GetDurationAfterAccountCreated() >= 1)
        {
            isUnlockAfterDay1 = true;
            PlayerPrefsX.SetBool(KEY_IS_UNLOCK_AFTER_DAY1, isUnlockAfterDay1);
        }

        // The reward amounts used by the daily bonus methods come from this call.
        LoadDataSheetOption();

        // onesignal 붙이자.
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID")

        .HandleNotificationOpened(HandleNotificationOpened)
        .EndInit();

        // Notifications that arrive while the app is in the foreground are still shown as
        // notifications.
        OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
    }
    // Gets called when the player opens the notification.
    private static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
    }

    /// <summary>
    /// The VIP flag is saved before the songs are unlocked, so it is stored even if the unlock call
    /// fails.
    /// </summary>
    public void SetVIP()
    {
        ObscuredPrefs.SetBool(KEY_VIP, true);
        VIP = true;
        MonoSingleton<SongData>.Inst.SetAllUnlockExceptStepOpen();
    }

    public void CloudStoredData()
    {
    }

    /// <summary>
    /// The method maps each sheet row's Key to its Variable and then parses three reward amounts. A
    /// missing key throws KeyNotFoundException, and text that is not a number leaves 0 in the
    /// target field.
    /// </summary>
    void LoadDataSheetOption()
    {
        var allData = Resources.Load<DataSheet>("DataSheet");
        // The map is cleared first so that loading again does not hit duplicate keys in Add.
        dicOptions.Clear();

        for (int i = 0; i < allData.dataArray.Length; i++)
        {
            dicOptions.Add(allData.dataArray[i].Key, allData.dataArray[i].Variable);
        }

        // dailybonus
        int.TryParse(dicOptions["DAILY_BONUS_REWARD_FREE_JEWEL_COUNT"], out dailyBonusRewardJewelCounts[0]);
        int.TryParse(dicOptions["DAILY_BONUS_REWARD_AD_JEWEL_COUNT_1"], out dailyBonusRewardJewelCounts[1]);

        // dailyquest
        int.TryParse(dicOptions["DAILY_QUEST_ALL_CLEAR_REWARD_JEWEL_COUNT"], out dailyQuestAllClearRewardJewelCount);

    }

    /// <summary>
    /// The threshold array is chosen in this order: selected country, then first player, then
    /// regular. Example: a returning player at index 0 needs 2 plays. At a count of 2 the count
    /// resets to 0 and the index moves to 1. If no ad is loaded, one is requested and
    /// forceInterstitial is set, so the next call shows the ad whatever the count is.
    /// </summary>
    public void CheckInterstitalAD()
    {
        if (MonoSingleton<UIManager>.Inst.WatchedADInGamePlay)
            return;

        int condition = 0;

        // 해당국가면 무조건입니다.
        if (selectedCountryForInterstitial)
        {
            condition = interstitialAdCheckPlayCountForSelectedCountry[interstitalAdIndex];
        }
        else if (IsFirstPlayer)
        {
            condition = interstitialAdCheckPlayCountForFirstPlay[interstitalAdIndex];
        }
        else
        {
            condition = interstitialAdCheckPlayCount[interstitalAdIndex];
        }


        if (forceInterstitial || PlayCountForInterstitialAd >= condition)
        {
            if (!forceInterstitial)
            {
                PlayCountForInterstitialAd = 0;
                if (IsFirstPlayer)
                {
                    interstitalAdIndex++;
                    if (interstitalAdIndex == interstitialAdCheckPlayCountForFirstPlay.Length)
                    {
                        interstitalAdIndex = 0;
                    }
                }
                else
                {
                    interstitalAdIndex++;
                    if (interstitalAdIndex == interstitialAdCheckPlayCount.Length)
                    {
                        interstitalAdIndex = 0;
                    }
                }
            }


            Debug.Log("Show Interstital");
            // The request event is sent whether or not an ad is ready, while the completed event
            // is sent just before the ad is shown.
            MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventInterstitalADReqeust(AppEventManager.InterstitialADPlcacement.GameResult);
            if (MonoSingleton<AdNetworkManager>.Inst.IsInterstitialReady())
            {
                MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventInterstitalADCompleted(AppEventManager.InterstitialADPlcacement.GameResult);
                MonoSingleton<AdNetworkManager>.Inst.ShowInterstitial();
                forceInterstitial = false;
            }
            else
            {
                MonoSingleton<AdNetworkManager>.Inst.RequestInterstitial();
                Debug.Log("can't be ready.");
                forceInterstitial = true;
            }
        }
    }

    /// <summary>
    /// This only saves 0 to prefs and leaves IsFirstPlayer true in memory for the rest of the
    /// launch.
    /// </summary>
    public void MarkFirstPlay()
    {
        if (IsFirstPlayer)
        {
            PlayerPrefsX.SetInt(KEY_FIRST_PLAY, 0);
        }
    }

    /// <summary>
    /// This saves the current IsOnSoundEffect, so the caller must set the field first.
    /// </summary>
    public void SetOptionSoundOnOff()
    {
        PlayerPrefsX.SetBool(KEY_OPTION_SOUND_EFFECT, IsOnSoundEffect);
    }

    /// <summary>
    /// The balance is recorded in AppEventManager's temp box before it changes, so the earned event
    /// can report both the old balance and the amount.
    /// </summary>
    public void IncreaseJewel(int incJewel, AppEventManager.EarnedBy earnedBy = AppEventManager.EarnedBy.ETC)
    {
        AppEventManager.m_TempBox.jewelBalanceBeforeEvent = JewelCount;

        JewelCount += incJewel;
        PlayerPrefsX.SetInt(KEY_JEWEL, JewelCount);
        MonoSingleton<AppEventManager>.Inst.SendAppEventJewelEarned(earnedBy, incJewel);
    }

    /// <summary>
    /// This works like IncreaseJewel but does not record the old balance or send any analytics
    /// event.
    /// </summary>
    public void IncreaseJewelTemp(int incJewel)
    {
        JewelCount += incJewel;
        PlayerPrefsX.SetInt(KEY_JEWEL, JewelCount);
    }

    /// <summary>
    /// Example: with a balance of 10, a cost of 12 returns false and changes nothing, while a cost
    /// of 10 leaves a balance of 0, saves it, reports it and returns true.
    /// </summary>
    public bool DecreaseJewel(int decJewel, AppEventManager.Category category = AppEventManager.Category.ETC)
    {
        if (JewelCount >= decJewel)
        {
            AppEventManager.m_TempBox.jewelBalanceBeforeEvent = JewelCount;

            JewelCount -= decJewel;
            PlayerPrefsX.SetInt(KEY_JEWEL, JewelCount);
            MonoSingleton<AppEventManager>.Inst.SendAppEventJewelConsumed(category, decJewel);
            return true;
        }


        return false;
    }

    public void SetTileIndex(int index)
    {
        TileIndex = index;
        PlayerPrefsX.SetInt(KEY_TILE_INDEX, TileIndex);
    }

    /// <summary>
    /// This saves the current TotalPlayCount, so the caller must update the field first.
    /// </summary>
    public void SetPlayCount()
    {
        PlayerPrefsX.SetInt(KEY_PLAY_COUNT, TotalPlayCount);
    }

    /// <summary>
    /// The ID comes from the in-memory cache, then from prefs, and only then from SystemInfo.
    /// Saving it keeps the same ID on later launches.
    /// </summary>
    public string GetDeviceID()
    {
        if (string.IsNullOrEmpty(deviceID))
        {
            deviceID = PlayerPrefs.GetString(KEY_DEVICE_ID, string.Empty);
        }

        if (string.IsNullOrEmpty(deviceID))
        {
            deviceID = SystemInfo.deviceUniqueIdentifier;
            PlayerPrefs.SetString(KEY_DEVICE_ID, deviceID);
        }
        return deviceID;
    }

    public void OpenJewelShopPopup(Action _actionCloseEvent = null)
    {
        MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupJewelShopDiscount, null, null, _actionCloseEvent);
    }

    /// <summary>
    /// On a web error the method logs it and leaves CountryCode as it was. On success the code is
    /// stored in memory and saved to prefs for later launches.
    /// </summary>
    IEnumerator waitCheckCountryCode()
    {
        var www = new WWW("https://pro.ip-api.com/json/?fields=49155&key=YOUR_IP_API_KEY");
        yield return www;
        if (!www.isDone || !string.IsNullOrEmpty(www.error))
        {
            Debug.Log(www.error);
            yield break;
        }

        var result = JsonUtility.FromJson<LocationData>(www.text);
        if (result != null)
        {
            Debug.Log("CountryCode = " + result.countryCode);

            CountryCode = result.countryCode;
            PlayerPrefsX.SetString("CountryCode", result.countryCode);
        }
    }

    public void CheckKorThanksGivingDayPopup()
    {
    }

    void RecvKorThanksGivingDay()
    {
        // Only after the reward video callback runs are the popup closed, the flag saved, tiles 21
        // and 28 unlocked, tile 28 selected and the reward popup opened.
        MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Kor_Thanks_Giving_Day, () =>
        {
            MonoSingleton<PopupManager>.Inst.CurrentPopup.OnEventClose();
            PlayerPrefsX.SetBool("KorThanksGiving", true);
            MonoSingleton<TileData>.Inst.SetUnlock(21); // 각호
            MonoSingleton<TileData>.Inst.SetUnlock(28); // 라운드
            SetTileIndex(28);
            MonoSingleton<UITopMenu>.Inst.uiTileSelector.Refresh();

            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupKoreaThanksGivingDayReward);

        }, null);
    }

    // period event
    public static bool AlreadyBuyPeriodEventPack(PeriodEvent p)
    {
        // The key is "BuyPackage" followed by the enum member name, for example
        // "BuyPackageChristmas".
        return ObscuredPrefs.GetBool("BuyPackage" + p);
    }
    public static void SetBuyPeriodEventPack(PeriodEvent p)
    {
        ObscuredPrefs.SetBool("BuyPackage" + p, true);
    }

    /// <summary>
    /// With no saved claim time, the last claim is treated as one day ago, so it counts as a new
    /// day and the method saves and returns 2. On the same day it returns the saved count, which
    /// defaults to 2.
    /// </summary>
    public int GetDailyBonusRemainCount()
    {
        string lastRecvDailyBonusDate = ObscuredPrefs.GetString("LastDailyBonus", string.Empty);
        DateTime lastRecvDateTime = DateTime.Now;
        if (lastRecvDailyBonusDate == string.Empty)
        {
            // 앱 처음 시작하는 사람이다.
            lastRecvDateTime = DateTime.Now.AddDays(-1);
        }
        else
        {
            // Parses the string written by DateTime.Now.ToString() in the invariant culture, so a
            // culture change between save and load does not matter.
            lastRecvDateTime = Convert.ToDateTime(lastRecvDailyBonusDate, CultureInfo.InvariantCulture);
        }

        if (Utils.IsDifferentDay(lastRecvDateTime))
        {
            // 날짜가 바뀌었다. 
            ObscuredPrefs.SetInt("RemainDailyBonus", dailyBonusRewardJewelCounts.Length);
            return dailyBonusRewardJewelCounts.Length;
        }
        else
        {
            return ObscuredPrefs.GetInt("RemainDailyBonus", dailyBonusRewardJewelCounts.Length);
        }
    }

    /// <summary>
    /// The reward index is the array length minus the remaining count. With 2 remaining it pays the
    /// free reward at index 0, and with 1 remaining it pays index 1. The remaining count must first
    /// have been reset through GetDailyBonusRemainCount on a new day.
    /// </summary>
    public void RecvDailyBonus()
    {
        ObscuredPrefs.SetString("LastDailyBonus", DateTime.Now.ToString(CultureInfo.InvariantCulture));
        int todayRemainBonusCount = ObscuredPrefs.GetInt("RemainDailyBonus", dailyBonusRewardJewelCounts.Length);
        IncreaseJewel(dailyBonusRewardJewelCounts[dailyBonusRewardJewelCounts.Length - todayRemainBonusCount], AppEventManager.EarnedBy.Daily_Bonus);

        // 남은 일일 보너스 횟수를 하나 줄인다.
        ObscuredPrefs.SetInt("RemainDailyBonus", todayRemainBonusCount - 1);
    }
}
