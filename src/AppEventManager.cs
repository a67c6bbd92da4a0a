/*
 * Sends gameplay, ad, unlock, jewel and purchase analytics events to Facebook App Events and to
 * AppsFlyer. Each Facebook sender builds a fresh dictionary, has
 * AppEventCommonParameters.SetCommonParamList fill it with the shared fields named in its own
 * ParamType list, adds its event-specific keys, and passes everything to SendAppEvent.
 * SendAppEvent adds the client version and drops the event if the Facebook SDK is not initialized.
 * Enum values are turned into readable labels by GetLogTypeString before they are sent to
 * Facebook, but AppsFlyer receives the raw enum names. The initial-launch funnel keeps the
 * in-memory pastStep list so that most funnel steps are reported only once per run.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;

public class AppEventManager : MonoSingleton<AppEventManager>
{
    /// <summary>
    /// Static, so every instance and every caller share the same box. Start fills it from
    /// PlayerPrefsX, so any read that happens before Start sees the box's initial values.
    /// </summary>
    public static AppEventTempBox m_TempBox = new AppEventTempBox();

    #region enum
    /// <summary>
    /// The ordinal plus one becomes the reported step number, so Completed is sent as "3.
    /// Completed". Reordering the members renumbers the reported steps.
    /// </summary>
    public enum AdRewardReachedStep { Popup_Opened, Clicked_ADWatching_Button, Completed}
    /// <summary>
    /// A member named NULL is turned into "N/A" by GetLogTypeString instead of being sent as the
    /// text NULL.
    /// </summary>
    public enum NeededJewelsForWhat { Continue, Unlock_Song, Unlock_Tile, EndlessMode, NULL}
    /// <summary>
    /// Each ordinal equals the dictionary key of the label with the same number prefix. For
    /// example, _97InterstitialPlayed is 8 and maps to "97. Interstitial Played", so (int)step can
    /// be passed as stepIndex.
    /// </summary>
    public enum InitialLaunchFunnelSteps
    {
        _01AppLaunched,
        _02FirstGameScreenIsDisplayed,
        _03FirstTimeTouched,
        _04EnteredFirstGamePlayScreen,
        _05TouchedStartTile,
        _06FirstPlayFinished,
        _07BackToLobby,
        _08FirstTimeUnlockSong,
        _97InterstitialPlayed,
        _98GameStarted,
        _99GameEnded
    }
    /// <summary>
    /// Facebook receives these names with underscores turned into spaces ("Free Jewel Lobby"),
    /// while the AppsFlyer senders pass them unchanged ("Free_Jewel_Lobby").
    /// </summary>
    public enum AdPlacement { Continue, Song_Unlock, Tile_Unlock, Free_Jewel, Free_Jewel_Lobby, Result_Double_Jewel, Daily_Bonus, Daily_Quest, Kor_Thanks_Giving_Day, ETC }
    /// <summary>
    /// Sent as EARNED_BY after GetLogTypeString, so Daily_Quest_All_Complete_By_AD is reported as
    /// "Daily Quest All Complete By AD".
    /// </summary>
    public enum EarnedBy {
        Purchased_with_Real_Money,
        Game_Reward,
        Game_Reward_WatchAD,
        Reward_AD,
        Daily_Bonus,
        Daily_Quest,
        Daily_Quest_All_Complete,
        Daily_Quest_All_Complete_By_AD,
        Tile_Package,
        Music_Package,
        Jewel_Package,
        Jewel_Shop_Touch_Cat,
        ETC
    }
    /// <summary>
    /// Sent as CATEGORY in JEWEL_CONSUMED, using the same underscore-to-space conversion.
    /// </summary>
    public enum Category { Continue, Unlock_Song, Unlock_Tile, EndlessMode, ETC}
    /// <summary>
    /// Used only by the AppsFlyer interstitial senders, which send GameResult as its raw name in
    /// ca_scene.
    /// </summary>
    public enum InterstitialADPlcacement { GameResult}
    #endregion

    public readonly string KEY_W_Date = "WDate";

    //GENERAL
    public readonly string KEY_DID_PLAYER_EVER_WATCH_REWARD_AD = "DidPlayerEverWatchRewardAd";
    /// <summary>
    /// PlayerPrefsX keys. This one and the two after KEY_DID_PLAYER_EVER_PAY are read into
    /// m_TempBox by Start.
    /// </summary>
    public readonly string KEY_PLAYER_TOTAL_REWARD_AD_COUNT = "PlayerTotalRewardAdCount";
    public readonly string KEY_DID_PLAYER_EVER_PAY = "DidPlayerEverPay";
    public readonly string KEY_UNLOCKED_SONGS_COUNT = "UnlockedSongsCount";
    public readonly string KEY_PLAY_COUNT_PER_SONG = "PlayCountPerSong";

    #region INTIAL_LAUNCH_FUNNEL
    /// <summary>
    /// The send logic compares labels with the entries at keys 7, 8, 9 and 10 to choose special
    /// handling. Editing a label's text is harmless, but moving a label to another key changes
    /// which steps get that handling.
    /// </summary>
    readonly Dictionary<int, string> IntialLaunchFunnel_Steps_Dic = new Dictionary<int, string>()
    {   {0, "01. App Launched"},
        {1, "02. First Game Screen is Displayed"},
        {2, "03. First Time Touched"},
        {3, "04. Entered First Game Play Screen"},
        {4, "05. Touched Start Tile"},
        {5, "06. First Play Finished"},
        {6, "07. Back To Lobby"},
        {7, "08. First Time Unlock Song"},
        {8, "97. Interstitial Played"},
        {9, "98. Game Started"},
        {10, "99. Game Ended"}
    };
    /// <summary>
    /// Labels of once-only funnel steps that have already been sent. The list lives only in memory,
    /// so it starts empty on every launch.
    /// </summary>
    public List<string> pastStep = new List<string>();
    #endregion
    /// <summary>
    /// Unity calls this once, before the first frame update. It loads the persisted unlocked-song
    /// count, the per-song play counts and the reward-ad count, with the counts falling back to 0
    /// when nothing is stored.
    /// </summary>
    private void Start()
    {
        m_TempBox.UnlockedSongsCount = PlayerPrefsX.GetInt(KEY_UNLOCKED_SONGS_COUNT, 0);
        m_TempBox.PlayCountPerSong = PlayerPrefsX.GetIntArray(KEY_PLAY_COUNT_PER_SONG, 0, 0);
        m_TempBox.RewardAdCount = PlayerPrefsX.GetInt(KEY_PLAYER_TOTAL_REWARD_AD_COUNT, 0);
    }

    #region SEND APP EVENT - General
    /// <summary>
    /// Reports one step of the first-run funnel. stepIndex is a key of
    /// IntialLaunchFunnel_Steps_Dic. param is sent only for the 08 and 97 steps, and the song
    /// arguments default to "N/A" and -1.
    /// </summary>
    public void SendAppEventInitialLaunchFunnel(int stepIndex, int param = -1, string songTitle = "N/A", int songNumber = -1)
    {
        #region COMMON PARAM
        // Only the first session of a first-time player is tracked. Later players or sessions send
        // nothing, and pastStep stays untouched.
        if (MonoSingleton<PlayerDataManager>.Inst.IsFirstPlayer == false) return;
        if (MonoSingleton<PlayerDataManager>.Inst.IsFirstSession == false) return;

        // The common fields are filled before the step checks. When a check then returns early,
        // this work is simply discarded.
        AppEventCommonParam.ParamType[] types = {
            AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
            AppEventCommonParam.ParamType.IS_SOUND_ON,
            AppEventCommonParam.ParamType.PLAYER_ID,
            AppEventCommonParam.ParamType.PLATFORM
        };
        Dictionary<string, object> param_Dic = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(param_Dic, types);
        #endregion

        string stepStr = string.Empty;
        // An unknown index leaves the label empty. That label matches none of the special steps,
        // so it goes through the once-only check below like any other step.
        if (IntialLaunchFunnel_Steps_Dic.ContainsKey(stepIndex)) stepStr = IntialLaunchFunnel_Steps_Dic[stepIndex];
        // For "98. Game Started" and "99. Game Ended", nothing is sent while TotalPlayCount is
        // exactly 1. From the second play on, these steps are sent on every call.
        if (stepStr == IntialLaunchFunnel_Steps_Dic[9] || stepStr == IntialLaunchFunnel_Steps_Dic[10])
        {
            if (MonoSingleton<PlayerDataManager>.Inst.TotalPlayCount == 1) return;
        }

        //복수회 체크 인
        if (stepStr == IntialLaunchFunnel_Steps_Dic[8] || stepStr == IntialLaunchFunnel_Steps_Dic[9] || stepStr == IntialLaunchFunnel_Steps_Dic[10]) { }
        else
        {
           // Steps 97, 98 and 99 skip this block and can repeat. Every other label is sent on its
           // first call only, because it is checked and then recorded here before the event goes
           // out.
           if (pastStep.Contains(stepStr) == true) return;
            pastStep.Add(stepStr);
        }

        //EventParam
        param_Dic["STEP"] = stepStr;
        // PARAMETER is an int for these two steps and the string "N/A" for all others, so the same
        // key carries values of mixed types.
        if (stepStr == IntialLaunchFunnel_Steps_Dic[7] || stepStr == IntialLaunchFunnel_Steps_Dic[8]) param_Dic["PARAMETER"] = param;//_97InterstitialPlayed || _08FirstTimeUnlockSong
        else param_Dic["PARAMETER"] = "N/A";

        // Seconds since AppLaunchTime as a float. For example, 83.7 is stored below as the
        // truncated int 83, while valueToSum keeps 83.7.
        var time = (float)DateTime.UtcNow.Subtract(MonoSingleton<PlayerDataManager>.Inst.AppLaunchTime).TotalSeconds;
        param_Dic["TIME_ELAPSED_SINCE_LAUNCH_IN_SECONDS"] = (int)time;
        param_Dic["SONG_TITLE"] = songTitle;
        param_Dic["SONG_NUMBER"] = songNumber;

        float valueToSum = time;
        SendAppEvent("INITIAL_LAUNCH_FUNNEL", valueToSum, param_Dic);
    }

    #region AD 
    /// <summary>
    /// Records how far a player got in a reward-ad flow. valueToSum is 1 only for Completed and 0
    /// for the earlier steps, so summing the value counts completions while the event count counts
    /// all reached steps.
    /// </summary>
    public void SendAppEventAdRewardConversionRate(AdPlacement placement, AdRewardReachedStep step)
    {
        AppEventCommonParam.ParamType[] types = {
            AppEventCommonParam.ParamType.PLAYER_ID,
            AppEventCommonParam.ParamType.PLATFORM,
            AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
            AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
            AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
            AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT
        };
        Dictionary<string, object> param_Dic = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(param_Dic, types);
        // For example, Result_Double_Jewel is sent as "Result Double Jewel".
        param_Dic["AD_PLACEMENT"] = GetLogTypeString(placement.ToString());
        float valueToSum = step == AdRewardReachedStep.Completed ? 1 : 0;
        // Popup_Opened becomes "1. Popup Opened" and Clicked_ADWatching_Button becomes "2. Clicked
        // ADWatching Button".
        param_Dic["AD_COMPLETED_STEP_REACHED"] = string.Format("{0}. {1}", (int)step+ 1, GetLogTypeString(step.ToString()));
        SendAppEvent("AD_REWARD_CONVERSION_RATE", valueToSum, param_Dic);

    }
    /// <summary>
    /// Sends the same common fields as the conversion-rate event but no summed value, so only the
    /// event count carries meaning.
    /// </summary>
    public void SendAppEventAdRewardWatchingCompleted(AdPlacement placement)
    {
        AppEventCommonParam.ParamType[] types = {
            AppEventCommonParam.ParamType.PLAYER_ID,
            AppEventCommonParam.ParamType.PLATFORM,
            AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
            AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
            AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
            AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT
        };
        Dictionary<string, object> param_Dic = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(param_Dic, types);
        param_Dic["AD_PLACEMENT"] = GetLogTypeString(placement.ToString());
        SendAppEvent("AD_REWARD_WATCHING_COMPLETED", null, param_Dic);

    }

    /// <summary>
    /// Unlike the reward-ad events, the interstitial events carry no placement and add
    /// DID_PLAYER_EVER_WATCH_REWARD_AD to the common fields.
    /// </summary>
    public void SendAppEventAdInterstitialWatchingCompleted()
    {
        AppEventCommonParam.ParamType[] types = {
            AppEventCommonParam.ParamType.PLAYER_ID,
            AppEventCommonParam.ParamType.PLATFORM,
            AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
            AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
            AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
            AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT,
            AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD
        };
        Dictionary<string, object> param_Dic = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(param_Dic, types);
        SendAppEvent("AD_INTERSTITIAL_WATCHING_COMPLETED", null, param_Dic);

    }

    /// <summary>
    /// Uses the same field list as the completed event, so started and completed counts can be
    /// compared directly.
    /// </summary>
    public void SendAppEventAdInterstitialWatchingStarted()
    {
        AppEventCommonParam.ParamType[] types = {
            AppEventCommonParam.ParamType.PLAYER_ID,
            AppEventCommonParam.ParamType.PLATFORM,
            AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
            AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
            AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
            AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT,
            AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD
        };
        Dictionary<string, object> param_Dic = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(param_Dic, types);
        SendAppEvent("AD_INTERSTITIAL_WATCHING_STARTED", null, param_Dic);
    }

    /// <summary>
    /// WHERE is filled by SetCommonParamList from the ParamType list rather than passed in as an
    /// argument.
    /// </summary>
    public void SendAppEventAdBannerClicked()
    {
        AppEventCommonParam.ParamType[] types = {
            AppEventCommonParam.ParamType.PLAYER_ID,
            AppEventCommonParam.ParamType.PLATFORM,
            AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
            AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
            AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
            AppEventCommonParam.ParamType.WHERE,
            AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT,
            AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD
        };
        Dictionary<string, object> param_Dic = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(param_Dic, types);
        SendAppEvent("AD_BANNER_CLICKED", null, param_Dic);
    }
    #endregion

    #region Game State

    /// <summary>
    /// Reads SongParser.curMusic for the clear and like flags, so a current song must already be
    /// set before this is called.
    /// </summary>
    public void SendAppEventGameStarted(string songTitle, int songNumber)
    {
        AppEventCommonParam.ParamType[] types = {
            AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
            AppEventCommonParam.ParamType.PLAY_COUNT_THIS_SONG_BEFORE,
            AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
            AppEventCommonParam.ParamType.PLATFORM,
            AppEventCommonParam.ParamType.PLAYER_ID,
            AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
            AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT,
            AppEventCommonParam.ParamType.IS_SOUND_ON,
            AppEventCommonParam.ParamType.TILE,
            AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS,
            AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
            AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY,
        };
        Dictionary<string, object> param_Dic = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(param_Dic, types);
        // A stored HighestScore above 0 is treated as having cleared the song before.
        param_Dic["DID_EVER_CLEAR_BEFORE"] = MonoSingleton<SongParser>.Inst.curMusic.HighestScore > 0 ? "YES" : "NO";
        param_Dic["BPM_BASE"] = MonoSingleton<SongParser>.Inst.bpm;
        param_Dic["SONG_TITLE"] = songTitle;
        param_Dic["SONG_NUMBER"] = songNumber;
        param_Dic["SONG_LIKE"] = MonoSingleton<SongParser>.Inst.curMusic.IsLike ? "YES" : "NO";

        SendAppEvent("GAME_STARTED", null, param_Dic);
    }
    /// <summary>
    /// Unlike GAME_STARTED, this event lists no jewel-balance fields. The score becomes the summed
    /// value, so totals add up score across all ended games.
    /// </summary>
    public void SendAppEventGameEnded(int tier, int score, int curBPM, int retryCount, int rewardedJewelCount, int prevHighScore, string songTitle, int songNumber)
    {
        AppEventCommonParam.ParamType[] types = {
            AppEventCommonParam.ParamType.PLAY_COUNT_THIS_SONG_BEFORE,
            AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
            AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
            AppEventCommonParam.ParamType.PLATFORM,
            AppEventCommonParam.ParamType.PLAYER_ID,
            AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
            AppEventCommonParam.ParamType.IS_SOUND_ON,
            AppEventCommonParam.ParamType.TILE,
            AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS,
            AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
            AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY,
        };
        Dictionary<string, object> param_Dic = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(param_Dic, types);

        string stateStr = "ETC";
        // A tier of -1 means failure, tiers 0 to 2 map to "1 Star" through "3 Star", and 3 or more
        // means "Endless Mode", as IS_ENDLESS_MODE does.
        if (tier == -1) stateStr = "Failed"; else if (tier < 3) stateStr = (tier + 1) + " Star"; else stateStr = "Endless Mode";
        param_Dic["END_STATE"] = stateStr;
        param_Dic["IS_ENDLESS_MODE"] = tier > 2 ? "YES" : "NO";
        param_Dic["BPM_FINAL"] = curBPM;
        param_Dic["BPM_BASE"] = MonoSingleton<SongParser>.Inst.bpm;
        param_Dic["SCORE"] = score;

        param_Dic["COUNT_CONTINUED"] = retryCount;
        // A retryCount of 0 gives "NO", and any positive count gives "YES".
        param_Dic["DID_COUNTINUE"] = retryCount > 0 ? "YES" : "NO";

        param_Dic["JEWEL_REWARDED"] = rewardedJewelCount;
        // A previous high score of 0 gives "N/A". With a previous best of 500, a score of 600
        // gives "YES", while 500 or lower gives "NO" because the comparison is strict.
        param_Dic["IS_HIGH_SCORE"] = prevHighScore == 0 ? "N/A" : (prevHighScore < score ? "YES" : "NO");
        param_Dic["SONG_TITLE"] = songTitle;
        param_Dic["SONG_NUMBER"] = songNumber;

        float valueToSum = score;

        SendAppEvent("GAME_ENDED", valueToSum, param_Dic);
    }

    #region CONTINUE
    /// <summary>
    /// Reports a continue during play, using the same tier-to-state mapping as GAME_ENDED. costType
    /// is passed through unchanged, while costInJewel is the jewel price.
    /// </summary>
    public void SendAppEventGameContinued(int tier, int curBPM, int retryCount, string costType, int costInJewel, string songTitle, int songNumber)
    {
        AppEventCommonParam.ParamType[] types = {
            AppEventCommonParam.ParamType.PLAY_COUNT_THIS_SONG_BEFORE,
            AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
            AppEventCommonParam.ParamType.PLAYER_ID,
            AppEventCommonParam.ParamType.PLATFORM,
            AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
            AppEventCommonParam.ParamType.IS_SOUND_ON,
            AppEventCommonParam.ParamType.TILE,
            AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS,
            AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
            AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY,
        };
        Dictionary<string, object> param_Dic = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(param_Dic, types);
        string stateStr = "ETC";
        // Tier 0 gives "1 Star", tier 2 gives "3 Star" and tier 5 gives "Endless Mode". Any tier
        // below -1 reaches the middle branch, so -2 gives "-1 Star".
        if (tier == -1) stateStr = "Failed"; else if (tier < 3) stateStr = (tier + 1) + " Star"; else stateStr = "Endless Mode";
        param_Dic["END_STATE"] = stateStr;
        param_Dic["IS_ENDLESS_MODE"] = tier > 2 ? "YES" : "NO";
        param_Dic["BPM_CURRENT"] = curBPM;
        param_Dic["BPM_BASE"] = MonoSingleton<SongParser>.Inst.bpm;

        param_Dic["COUNT_CONTINUED_SO_FAR"] = retryCount;
        param_Dic["COST_TYPE"] = costType;
        param_Dic["COST_IN_JEWELS"] = costInJewel;
        // Computed from curMusic exactly as in GAME_STARTED, so it needs the same current song to
        // be set.
        param_Dic["DID_EVER_CLEAR_BEFORE"] = MonoSingleton<SongParser>.Inst.curMusic.HighestScore > 0 ? "YES" : "NO";
        param_Dic["SONG_TITLE"] = songTitle;
        param_Dic["SONG_NUMBER"] = songNumber;

        SendAppEvent("GAME_CONTINUED", null, param_Dic);
    }
    #endregion

    #endregion

    #region ITEM UNLOCK
    /// <summary>
    /// Unlike the other senders, WHERE here comes from the caller's argument and not from the
    /// common parameter list.
    /// </summary>
    public void SendAppEventSongUnlocked(string costType, int costInJewel, string songTitle, int songNumber, string where)
    {
        AppEventCommonParam.ParamType[] types = {
            AppEventCommonParam.ParamType.PLAYER_ID,
            AppEventCommonParam.ParamType.PLATFORM,
            AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
            AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
            AppEventCommonParam.ParamType.IS_SOUND_ON,
            AppEventCommonParam.ParamType.TILE,
            AppEventCommonParam.ParamType.FAVORITE_SONG_TITLE,
            AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS,
            AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
            AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY,
        };
        Dictionary<string, object> param_Dic = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(param_Dic, types);

        param_Dic["COST_TYPE"] = costType;
        param_Dic["COST_IN_JEWELS"] = costInJewel;
        param_Dic["SONG_TITLE"] = songTitle;
        param_Dic["SONG_NUMBER"] = songNumber;
        param_Dic["WHERE"] = where;

        SendAppEvent("SONG_UNLOCKED", null, param_Dic);
    }
    /// <summary>
    /// Sends COUNT_UNLOCKED_TILES and omits the TILE common field. The tile being unlocked is
    /// identified by TILE_NAME and TILE_NUMBER instead.
    /// </summary>
    public void SendAppEventTileUnlocked(string costType, int costInJewel, string tileTitle, int tileNumber)
    {
        AppEventCommonParam.ParamType[] types = {
            AppEventCommonParam.ParamType.PLAYER_ID,
            AppEventCommonParam.ParamType.PLATFORM,
            AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
            AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
            AppEventCommonParam.ParamType.IS_SOUND_ON,
            AppEventCommonParam.ParamType.FAVORITE_SONG_TITLE,
            AppEventCommonParam.ParamType.COUNT_UNLOCKED_TILES,
            AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
            AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY,
        };
        Dictionary<string, object> param_Dic = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(param_Dic, types);

        param_Dic["COST_TYPE"] = costType;
        param_Dic["COST_IN_JEWELS"] = costInJewel;
        param_Dic["TILE_NAME"] = tileTitle;
        param_Dic["TILE_NUMBER"] = tileNumber;

        SendAppEvent("TILE_UNLOCKED", null, param_Dic);
    }
    /// <summary>
    /// The before and after tiles are sent as raw indices, with no name lookup.
    /// </summary>
    public void SendAppEventTileChanged(int prevTileIndex, int curTileIndex)
    {
        AppEventCommonParam.ParamType[] types = {
            AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
            AppEventCommonParam.ParamType.SESSION_COUNT_PLAY,
            AppEventCommonParam.ParamType.PLATFORM,
            AppEventCommonParam.ParamType.PLAYER_ID,
            AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
            AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT,
            AppEventCommonParam.ParamType.IS_SOUND_ON,
            AppEventCommonParam.ParamType.FAVORITE_SONG_TITLE,
            AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS,
            AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
            AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY,
        };
        Dictionary<string, object> param_Dic = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(param_Dic, types);

        param_Dic["TILE_TYPE_BEFORE"] = prevTileIndex;
        param_Dic["TILE_TYPE_NEW"] = curTileIndex;

        SendAppEvent("TILE_CHANGED", null, param_Dic);
    }
    #endregion

    #region Jewel
    /// <summary>
    /// Includes the balance both before and after the event, so the effect of the grant can be read
    /// from one event. howManyJewels is also the summed value.
    /// </summary>
    public void SendAppEventJewelEarned(EarnedBy earnedBy, int howManyJewels)
    {
        AppEventCommonParam.ParamType[] types = {
            AppEventCommonParam.ParamType.PLAYER_ID,
            AppEventCommonParam.ParamType.PLATFORM,
            AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
            AppEventCommonParam.ParamType.IS_SOUND_ON,
            AppEventCommonParam.ParamType.TILE,
            AppEventCommonParam.ParamType.FAVORITE_SONG_TITLE,
            AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS,
            AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
            AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY,
            AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT,
            AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_AFTER_EVENT,
            AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
        };
        Dictionary<string, object> param_Dic = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(param_Dic, types);

        param_Dic["HOW_MANY_JEWELS"] = howManyJewels;
        param_Dic["EARNED_BY"] = GetLogTypeString(earnedBy.ToString());
        float valueToSum = howManyJewels;

        SendAppEvent("JEWEL_EARNED", valueToSum, param_Dic);
    }
    /// <summary>
    /// Mirrors JEWEL_EARNED, but it carries a Category label in place of an EarnedBy label.
    /// </summary>
    public void SendAppEventJewelConsumed(Category category, int howManyJewels)
    {
        AppEventCommonParam.ParamType[] types = {
            AppEventCommonParam.ParamType.PLAYER_ID,
            AppEventCommonParam.ParamType.PLATFORM,
            AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
            AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
            AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT,
            AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_AFTER_EVENT,
            AppEventCommonParam.ParamType.IS_SOUND_ON,
            AppEventCommonParam.ParamType.TILE,
            AppEventCommonParam.ParamType.FAVORITE_SONG_TITLE,
            AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS,
            AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD,
            AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY,
        };
        Dictionary<string, object> param_Dic = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(param_Dic, types);
        param_Dic["CATEGORY"] = GetLogTypeString(category.ToString());
        param_Dic["HOW_MANY_JEWELS"] = howManyJewels;
        float valueToSum = howManyJewels;

        SendAppEvent("JEWEL_CONSUMED", valueToSum, param_Dic);
    }
    /// <summary>
    /// The dollar price is the summed value, so totals give revenue in dollars.
    /// IS_FIRST_TIME_PURCHASE comes from the caller's flag and not from DID_PLAYER_EVER_PAY.
    /// </summary>
    public void SendAppEventPurchases(int howManyJewels, float priceInDollar, bool isFirstPay, IAPManager.StoreProductType storeProductType)
    {
        AppEventCommonParam.ParamType[] types = {
            AppEventCommonParam.ParamType.NEEDED_JEWELS_FOR_WHAT,
            AppEventCommonParam.ParamType.PLAYER_ID,
            AppEventCommonParam.ParamType.PLATFORM,
            AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT,
            AppEventCommonParam.ParamType.PLAYER_TOTAL_REWARD_AD_COUNT,
            AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL,
            AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY,
            AppEventCommonParam.ParamType.IS_FIRST_SESSION,
            AppEventCommonParam.ParamType.IS_SOUND_ON,
            AppEventCommonParam.ParamType.TILE,
            AppEventCommonParam.ParamType.FAVORITE_SONG_TITLE,
            AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS,
        };
        Dictionary<string, object> param_Dic = new Dictionary<string, object>();
        AppEventCommonParameters.SetCommonParamList(param_Dic, types);
        param_Dic["HOW_MANY_JEWELS"] = howManyJewels;
        param_Dic["PRICE_IN_DOLLAR"] = priceInDollar;
        param_Dic["IS_FIRST_TIME_PURCHASE"] = isFirstPay ? "YES" : "NO";
        string productTypeStr = string.Empty;
        // A base package and its two sale variants share one label, so PURCHASE_TYPE cannot tell
        // them apart. Any product type not listed leaves the label as string.Empty.
        switch (storeProductType)
        {
            case IAPManager.StoreProductType.Jewel1: productTypeStr = "Jewel_1"; break;
            case IAPManager.StoreProductType.Jewel2: productTypeStr = "Jewel_2"; break;
            case IAPManager.StoreProductType.Jewel3: productTypeStr = "Jewel_3"; break;
            case IAPManager.StoreProductType.Jewel4: productTypeStr = "Jewel_4"; break;
            case IAPManager.StoreProductType.Package_1: case IAPManager.StoreProductType.Package_Sale_1: case IAPManager.StoreProductType.Package_Sale2_1:
                productTypeStr = "TilePack GlobalAnimal";
                break;
            case IAPManager.StoreProductType.Package_2: case IAPManager.StoreProductType.Package_Sale_2: case IAPManager.StoreProductType.Package_Sale2_2:
                productTypeStr = "TilePack Sale GlobalAnimal";
                break;
            case IAPManager.StoreProductType.Package_3: case IAPManager.StoreProductType.Package_Sale_3: case IAPManager.StoreProductType.Package_Sale2_3:
                productTypeStr = "TilePack Sale GlobalAnimal & Jewel";
                break;
            case IAPManager.StoreProductType.Package_4: case IAPManager.StoreProductType.Package_Sale_4: case IAPManager.StoreProductType.Package_Sale2_4:
                productTypeStr = "SongPack";
                break;
            case IAPManager.StoreProductType.Package_5: case IAPManager.StoreProductType.Package_Sale_5: case IAPManager.StoreProductType.Package_Sale2_5:
                productTypeStr = "SongPack Sale";
                break;
            case IAPManager.StoreProductType.Package_6: case IAPManager.StoreProductType.Package_Sale_6: case IAPManager.StoreProductType.Package_Sale2_6:
                productTypeStr = "SongPack Sale Jewel";
                break;
            case IAPManager.StoreProductType.Package_7: case IAPManager.StoreProductType.Package_Sale_7: case IAPManager.StoreProductType.Package_Sale2_7:
                productTypeStr = "JewelPack";
                break;
        }
        param_Dic["PURCHASE_TYPE"] = productTypeStr;
        float valueToSum = priceInDollar;

        SendAppEvent("PURCHASES", valueToSum, param_Dic);

    }

    #endregion

    #endregion

    #region SEND_EVENT and ETC
    /// <summary>
    /// Every Facebook event passes through here. When the SDK is not initialized the event is
    /// dropped, not queued. The caller's dictionary is modified in place, and any
    /// VERSION_MOBILE_CLIENT key the caller set is overwritten.
    /// </summary>
    public void SendAppEvent(string appEventName, float? valueToSum = null, Dictionary<string, object> parameters = null)
    {
        if (FB.IsInitialized == false) return;
        // With a null dictionary the event goes out without the client version.
        if(parameters != null) parameters["VERSION_MOBILE_CLIENT"] = GlobalSetting.ConfigData.AppContentVersion;
        FB.LogAppEvent(appEventName, valueToSum, parameters);
    }

    
    /// <summary>
    /// Turns an enum name into a log label. The exact, case-sensitive text "NULL" becomes "N/A".
    /// Otherwise underscores become spaces, and then the spaced markers " x ", " y " and " z "
    /// become ":", "-" and "+".
    /// </summary>
    public string GetLogTypeString(string enumString)
    {
        if(string.Compare(enumString, "NULL") == 0)
        {
            return "N/A";
        }

        // This must run first, because the marker patterns below only exist once underscores are
        // spaces. For example, "A_x_B" becomes "A x B" here and then "A:B" below.
        string result = enumString.Replace('_', ' ');
        result = result.Replace(" x ", ":");
        result = result.Replace(" y ", "-");
        result = result.Replace(" z ", "+");
        return result;

    }
    #endregion

    #region APPSFLYER

    //광고
    public void SendAppsFlyerEventRewardADPrompt(AdPlacement adPlacement)
    {
        // The AppsFlyer senders pass no common fields, skip SendAppEvent and its initialization
        // check, and send ca_scene as the raw enum name.
        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add("ca_scene", adPlacement.ToString());
        AppsFlyer.trackRichEvent("ca_ad_rv_prompt", eventValue);
    }

    /// <summary>
    /// Same payload as the prompt event, sent under the initiated event name.
    /// </summary>
    public void SendAppsFlyerEventRewardADInitiated(AdPlacement adPlacement)
    {
        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add("ca_scene", adPlacement.ToString());
        AppsFlyer.trackRichEvent("ca_ad_rv_initiated", eventValue);
    }

    /// <summary>
    /// Same scene payload, under the requested event name.
    /// </summary>
    public void SendAppsFlyerEventRewardADRequest(AdPlacement adPlacement)
    {
        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add("ca_scene", adPlacement.ToString());
        AppsFlyer.trackRichEvent("ca_ad_rv_requested", eventValue);
    }
    /// <summary>
    /// Same scene payload, under the completed event name.
    /// </summary>
    public void SendAppsFlyerEventRewardADCompleted(AdPlacement adPlacement)
    {
        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add("ca_scene", adPlacement.ToString());
        AppsFlyer.trackRichEvent("ca_ad_rv_completed", eventValue);
    }

    /// <summary>
    /// Takes the interstitial placement enum, so the only scene it can report is GameResult.
    /// </summary>
    public void SendAppsFlyerEventInterstitalADReqeust(InterstitialADPlcacement adPlacement)
    {
        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add("ca_scene", adPlacement.ToString());
        AppsFlyer.trackRichEvent("ca_ad_interstitial_requested", eventValue);
    }

    /// <summary>
    /// Sent under the name ca_ad_interstitial_impression, even though the method is named for
    /// completion.
    /// </summary>
    public void SendAppsFlyerEventInterstitalADCompleted(InterstitialADPlcacement adPlacement)
    {
        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add("ca_scene", adPlacement.ToString());
        AppsFlyer.trackRichEvent("ca_ad_interstitial_impression", eventValue);
    }

    /// <summary>
    /// Same scene payload as the other interstitial events, under the exit event name.
    /// </summary>
    public void SendAppsFlyerEventInterstitalADExit(InterstitialADPlcacement adPlacement)
    {
        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add("ca_scene", adPlacement.ToString());
        AppsFlyer.trackRichEvent("ca_ad_interstitial_exit", eventValue);
    }

    #endregion
}
