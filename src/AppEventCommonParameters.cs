/*
 * Builds analytics event parameters by filling a caller's dictionary, keyed by each ParamType's
 * name, with values read from game singletons, player prefs and the AppEventManager.m_TempBox
 * session counters. SetCommonParamList feeds each requested type to SetParam, which picks one
 * value per type. Reading PLAYER_JEWEL_BALANCE_BEFORE_EVENT consumes the captured balance in
 * m_TempBox, so the order and count of requests change the result. The remaining public helpers
 * compute derived values: whole days since first run, a scene label and the most played song
 * title.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AppEventCommonParameters
{
    #region public
    public static void SetCommonParamList(Dictionary<string, object> dicParam, AppEventCommonParam.ParamType[] paramList)
    {
        // A null list adds nothing. A type listed twice is written twice, and the later value
        // replaces the earlier one.
        if (paramList != null)
        {
            for (int i = 0; i < paramList.Length; i++)
            {
                SetParam(dicParam, paramList[i]);
            }
        }
    }

    public static void SetParam(Dictionary<string, object> dicParam, AppEventCommonParam.ParamType paramType)
    {
        // The key is the enum member's name, for example "PLATFORM", and assigning through the
        // indexer replaces any value already under that key.
        string key = paramType.ToString();
        switch (paramType)
        {
            case AppEventCommonParam.ParamType.PLATFORM:

                dicParam[key] = GetPlatformName();

                break;

            case AppEventCommonParam.ParamType.PLAYER_ID:

                dicParam[key] = PlayerDataManager.Inst.GetDeviceID();

                break;

            case AppEventCommonParam.ParamType.PLAYER_TOTAL_PLAY_COUNT:

                dicParam[key] = PlayerDataManager.Inst.TotalPlayCount;

                break;

            case AppEventCommonParam.ParamType.PLAYER_TOTAL_REWARD_AD_COUNT:

                dicParam[key] = AppEventManager.m_TempBox.RewardAdCount;

                break;

            case AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_BEFORE_EVENT:

                {
                    // A value of -1 means no balance was captured before the event, so the current
                    // jewel count is used instead. If 30 was captured and the player now holds 20,
                    // the parameter is 30.
                    dicParam[key] = (AppEventManager.m_TempBox.jewelBalanceBeforeEvent == -1 ? PlayerDataManager.Inst.JewelCount : AppEventManager.m_TempBox.jewelBalanceBeforeEvent);
                    // Resetting to the sentinel lets the captured value serve only one read. A
                    // later event, or a second request in the same list, falls back to the current
                    // count.
                    AppEventManager.m_TempBox.jewelBalanceBeforeEvent = -1;
                }

                break;

            case AppEventCommonParam.ParamType.PLAYER_JEWEL_BALANCE_AFTER_EVENT:

                dicParam[key] = PlayerDataManager.Inst.JewelCount;

                break;

            case AppEventCommonParam.ParamType.PLAYER_DAYS_SINCE_INSTALL:

                dicParam[key] = GetDurationAfterAccountCreated();

                break;

            case AppEventCommonParam.ParamType.DID_PLAYER_EVER_WATCH_REWARD_AD:

                dicParam[key] = (PlayerPrefsX.GetBool(AppEventManager.Inst.KEY_DID_PLAYER_EVER_WATCH_REWARD_AD, false)) ? "YES" : "NO";

                break;

            case AppEventCommonParam.ParamType.DID_PLAYER_EVER_PAY:

                dicParam[key] = (PlayerPrefsX.GetBool(AppEventManager.Inst.KEY_DID_PLAYER_EVER_PAY, false)) ? "YES" : "NO";

                break;

            case AppEventCommonParam.ParamType.IS_FIRST_SESSION:

                dicParam[key] = (PlayerDataManager.Inst.IsFirstSession) ? "YES" : "NO";

                break;

            case AppEventCommonParam.ParamType.SESSION_COUNT_PLAY:

                dicParam[key] = AppEventManager.m_TempBox.sessionGamePlayCount;

                break;

            case AppEventCommonParam.ParamType.NEEDED_JEWELS_FOR_WHAT:

                dicParam[key] = AppEventManager.Inst.GetLogTypeString(AppEventManager.m_TempBox.jewelCategory.ToString());

                break;

            case AppEventCommonParam.ParamType.WHERE:

                dicParam[key] = GetWhereSceneType(SceneControlManager.Inst.CurrentSceneType);

                break;

            case AppEventCommonParam.ParamType.IS_SOUND_ON:

                // For any other store market no key is written at all, so the parameter is missing
                // from the dictionary.
                if (GlobalSetting.storeMarket == StoreMarket.GooglePlay)
                {
                    dicParam[key] = (PlayerDataManager.Inst.IsOnSoundEffect) ? "YES" : "NO";
                }
                else if (GlobalSetting.storeMarket == StoreMarket.AppStore)
                {
                    dicParam[key] = "N/A";
                }

                break;

            case AppEventCommonParam.ParamType.TILE:

                dicParam[key] = PlayerDataManager.Inst.TileIndex;

                break;

            case AppEventCommonParam.ParamType.FAVORITE_SONG_TITLE:

                dicParam[key] = GetFavoriteSongsTitle();

                break;

            case AppEventCommonParam.ParamType.COUNT_UNLOCKED_SONGS:

                dicParam[key] = AppEventManager.m_TempBox.UnlockedSongsCount;

                break;

            case AppEventCommonParam.ParamType.PLAY_COUNT_THIS_SONG_BEFORE:

                // Reports the current song's playCount minus one, so a song with playCount 1
                // reports 0.
                dicParam[key] = SongParser.Inst.curMusic.playCount - 1;

                break;

            case AppEventCommonParam.ParamType.COUNT_UNLOCKED_TILES:
                
                // Counts every tile sheet whose LockType is Free. The count is rebuilt on each
                // request.
                int tileUnlockedCount = 0;
                foreach(var data in TileData.Inst.dicTileSheetData.Values)
                {
                    if (data.LockType == TileData.TileLockType.Free)
                    {
                        ++tileUnlockedCount;
                    }
                }
                dicParam[key] = tileUnlockedCount;

                break;
        }
    }

    public static int GetDurationAfterAccountCreated()
    {
        // A stored value of 0, or a missing key (which reads as the default 0), makes the method
        // return -1.
        int first_run_timeStamp = PlayerPrefsX.GetInt(AppEventManager.Inst.KEY_W_Date, 0);
        if (first_run_timeStamp > 0)
        {
            DateTime first_run_time = Utils.UnixTimeStampToDateTime(first_run_timeStamp).ToLocalTime();
            DateTime now_time = System.DateTime.Now;
            // A first-run time in the future, or on the same local calendar date as now, returns
            // 0.
            if (first_run_time >= now_time || (first_run_time.Year == now_time.Year && first_run_time.Month == now_time.Month && first_run_time.Day == now_time.Day))
                return 0;

            // Whole elapsed days are truncated. First run at 23:00 and now 01:00 the next day is a
            // different date but only 2 hours, so the result is 0; 36 hours gives 1.
            return Mathf.Max(0, (int)(System.DateTime.Now - first_run_time).TotalDays);
        }
        else
        {
            return -1;
        }
    }

    public static string GetWhereSceneType(SceneType sceneType)
    {
        switch (sceneType)
        {
            case SceneType.Game:

                return "In-game";

            case SceneType.Lobby:

                return "Lobby";

            default:
                // Every scene type other than Game and Lobby maps to "Etc".
                return "Etc";
        }
    }

    public static string GetFavoriteSongsTitle()
    {
        // The count starts at 0, so songs never played are never chosen and the result is empty
        // when nothing has been played. Because the comparison is strict, ties keep the first song
        // met in the dictionary's enumeration order.
        int maxCount = 0;
        string title = string.Empty;
        foreach(var data in SongData.Inst.dicMusic.Values)
        {
            if(maxCount < data.playCount)
            {
                maxCount = data.playCount;
                title = data.musicTitle;
            }
        }

        return title;
    }
    #endregion

    #region private
    /// <summary>
    /// Maps the configured store market to a platform label, with "N/A" for any other market.
    /// </summary>
    private static string GetPlatformName()
    {
        if (GlobalSetting.storeMarket == StoreMarket.GooglePlay)
            return "Mobile Android";

        if (GlobalSetting.storeMarket == StoreMarket.AppStore)
            return "Mobile iOS";

        return "N/A";
    }
    #endregion
}
