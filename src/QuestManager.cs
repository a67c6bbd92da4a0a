/*
 * Tracks three daily quests built from the QuestSheet asset and stores their progress as JSON in
 * ObscuredPrefs. Start loads the sheet into a dictionary keyed by each row's Index, then
 * CheckRefreshQuest either deals fresh quests when the stored date falls on a different day or
 * reloads the saved progress. ClearQuest, RecvReward and RecvAllCompleteReward change
 * todayQuestData, and each one calls SaveQuestProgress. ExistRecvReward decides whether
 * objDailyQuestClearAlarm is shown. Start must run before the public methods, because they read
 * both the dictionary and todayQuestData.
 */
using System;
using System.Globalization;
using System.IO.Compression;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class QuestManager : MonoSingleton<QuestManager>
{
    public GameObject objDailyQuestClearAlarm;

    private TodayQuestData todayQuestData;
    public TodayQuestData TodayQuestData => todayQuestData;

    private readonly string KEY_DAILY_QUEST_DATE = "LastDailyQuestDate";

    /// <summary>
    /// Add in Start throws on a duplicate Index in the sheet, so each row's Index must be unique.
    /// </summary>
    Dictionary<int, QuestSheetCustomData> dicQuestSheetDatas = new Dictionary<int, QuestSheetCustomData>();

    void Start()
    {
        var questSheet = Resources.Load<QuestSheet>("QuestSheet");
        for (int i = 0; i < questSheet.dataArray.Length; i++)
        {
            dicQuestSheetDatas.Add(questSheet.dataArray[i].Index, new QuestSheetCustomData(questSheet.dataArray[i]));
        }

        // Runs after the dictionary is filled, because dealing quests and the ExistRecvReward call
        // below both read it.
        CheckRefreshQuest(false);

        objDailyQuestClearAlarm.SetActive(ExistRecvReward());
    }

    void SetNewQuest()
    {
        // The date is written and read back with DateTime.ToString and Convert.ToDateTime in the
        // invariant culture's format, whatever the device's culture.
        ObscuredPrefs.SetString(KEY_DAILY_QUEST_DATE, DateTime.Now.ToString(CultureInfo.InvariantCulture));

        todayQuestData = new TodayQuestData();

        // Loop values 0..2 map to sheet Types 1..3, so list position 0 holds the type 1 quest;
        // RecvReward's listIndex refers to these positions.
        for (int type = 0; type < 3; type++)
        {
            List<int> questIndexes = new List<int>();
            foreach (var data in dicQuestSheetDatas.Values)
            {
                if (data.Type == type + 1)
                {
                    questIndexes.Add(data.Index);
                }
            }

            // With no row of this type the quest falls back to Index 1, which must then exist in
            // the sheet for later lookups.
            int questIndex = 1;
            if (questIndexes.Count > 0)
            {
                // The int overload of Random.Range excludes its maximum, so with three candidates
                // it returns 0, 1 or 2.
                questIndex = questIndexes[UnityEngine.Random.Range(0, questIndexes.Count)];
            }
            todayQuestData.questDatas.Add(new QuestData(questIndex));
        }

        SaveQuestProgress();
    }

    void CheckRefreshQuest(bool isResume)
    {
        // With no stored date, the default is one day before now, in the same invariant format
        // that SetNewQuest writes.
        DateTime lastDate = Convert.ToDateTime(ObscuredPrefs.GetString(KEY_DAILY_QUEST_DATE, DateTime.Now.AddDays(-1).ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
        if (Utils.IsDifferentDay(lastDate))
        {
            SetNewQuest();
            if (MonoSingleton<PopupManager>.Inst.CurrentPopupType == PopupType.PopupDailyQuest)
            {
                MonoSingleton<PopupManager>.Inst.CurrentPopup.OnEventClose();
            }
        }
        else if(isResume == false)
        {
            // Saved progress is reloaded only on a fresh start on the same day; on resume, the
            // in-memory quests are already the ones saved.
            todayQuestData = JsonUtility.FromJson<TodayQuestData>(ObscuredPrefs.GetString("DailyQuestProgress", string.Empty));
        }
    }

    void OnApplicationPause(bool pause)
    {
        if(pause == false)
        {
            CheckRefreshQuest(true);
            // As in Start: quests dealt for a new day leave no stale alarm.
            objDailyQuestClearAlarm.SetActive(ExistRecvReward());
        }
    }

    void SaveQuestProgress()
    {
        Debug.Log(JsonUtility.ToJson(todayQuestData));
        // Every change to todayQuestData ends here, so a restart on the same day can restore the
        // quests from this key.
        ObscuredPrefs.SetString("DailyQuestProgress", JsonUtility.ToJson(todayQuestData));
    }

    /// <summary>
    /// Advances each of today's quests whose clear type matches, capping progress at the row's
    /// Param1. For example, with Param1 10, progress 8 and clearCount 5, progress becomes Min(10,
    /// 13) = 10. Quests already at their target are skipped. The banner opens only for the first
    /// quest this call completes, which is tracked by the post-increment of completedCount.
    /// </summary>
    public void ClearQuest(QuestClearType clearType, int clearCount = 1)
    {
        int completedCount = 0;
        for (int i = 0; i < todayQuestData.questDatas.Count; i++)
        {
            if (dicQuestSheetDatas[todayQuestData.questDatas[i].index].questClearType == clearType)
            {
                int achieve = dicQuestSheetDatas[todayQuestData.questDatas[i].index].Param1;
                if (todayQuestData.questDatas[i].progress < dicQuestSheetDatas[todayQuestData.questDatas[i].index].Param1)
                {
                    todayQuestData.questDatas[i].progress = Math.Min(dicQuestSheetDatas[todayQuestData.questDatas[i].index].Param1, todayQuestData.questDatas[i].progress + clearCount);
                    SaveQuestProgress();
                    if (todayQuestData.questDatas[i].isRecvReward == false && todayQuestData.questDatas[i].progress == dicQuestSheetDatas[todayQuestData.questDatas[i].index].Param1)
                    {
                        if(completedCount++ == 0)
                        {
                            BannerQuestProgress banner = MonoSingleton<BannerManager>.Inst.Open(BannerType.QuestProgress) as BannerQuestProgress;
                            banner.SetQuestIndex(dicQuestSheetDatas[todayQuestData.questDatas[i].index], todayQuestData.questDatas[i].progress);
                            objDailyQuestClearAlarm.SetActive(true);
                        }
                    }
                }
            }
        }
    }

    public QuestSheetCustomData GetQuestSheetCustomData(int questIndex)
    {
        return dicQuestSheetDatas[questIndex];
    }

    /// <summary>
    /// listIndex is a position in questDatas, not a sheet Index. The alarm is recomputed afterwards
    /// because other rewards may still be unclaimed.
    /// </summary>
    public void RecvReward(int listIndex)
    {
        MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(dicQuestSheetDatas[todayQuestData.questDatas[listIndex].index].Jewel, AppEventManager.EarnedBy.Daily_Quest);
        todayQuestData.questDatas[listIndex].isRecvReward = true;

        SaveQuestProgress();

        objDailyQuestClearAlarm.SetActive(ExistRecvReward());
    }

    /// <summary>
    /// Watching an ad doubles the bonus, so a dailyQuestAllClearRewardJewelCount of 50 pays 100.
    /// The alarm is switched off directly.
    /// </summary>
    public void RecvAllCompleteReward(bool byAD)
    {
        if(byAD)
        {
            MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(MonoSingleton<PlayerDataManager>.Inst.dailyQuestAllClearRewardJewelCount * 2, AppEventManager.EarnedBy.Daily_Quest_All_Complete_By_AD);
        }
        else
        {
            MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(MonoSingleton<PlayerDataManager>.Inst.dailyQuestAllClearRewardJewelCount, AppEventManager.EarnedBy.Daily_Quest_All_Complete);
        }

        todayQuestData.isAllCompleteRecvReward = true;
        SaveQuestProgress();

        objDailyQuestClearAlarm.SetActive(false);
    }

    /// <summary>
    /// Returns true at the first completed quest whose reward is unclaimed. Otherwise it returns
    /// true only if every quest is complete and the all-clear reward is unclaimed. With an empty
    /// list, 0 equals the count, so the result rests on isAllCompleteRecvReward alone.
    /// </summary>
    public bool ExistRecvReward()
    {
        int completedCount = 0;
        foreach (var data in todayQuestData.questDatas)
        {
            if (data.progress >= dicQuestSheetDatas[data.index].Param1)
            {
                completedCount++;
                if (data.isRecvReward == false)
                {
                    return true;
                }
            }
        }

        if(completedCount == todayQuestData.questDatas.Count && todayQuestData.isAllCompleteRecvReward == false)
        {
            return true;
        }
        
        return false;
    }
}
