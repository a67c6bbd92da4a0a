/*
 * Holds serializable daily quest records: one quest's progress and claim state, a day's quest list
 * with its all-clear claim flag, and a sheet row copy whose clear type text is parsed into
 * QuestClearType.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class QuestData
{
    public int index;
    public int progress;
    public bool isRecvReward;

    public QuestData(int index)
    {
        this.index = index;
        this.progress = 0;
        isRecvReward = false;
    }
}

[Serializable]
public class TodayQuestData
{
    public bool isAllCompleteRecvReward;
    public List<QuestData> questDatas = new List<QuestData>();
}

[Serializable]
public class QuestSheetCustomData : QuestSheetData
{
    public QuestClearType questClearType;

    public QuestSheetCustomData(QuestSheetData sheet)
    {
        Index = sheet.Index;
        Type = sheet.Type;
        Cleartype = sheet.Cleartype;
        Jewel = sheet.Jewel;
        Param1 = sheet.Param1;

        // Parsing ignores case, and Enum.Parse throws ArgumentException when the text matches no
        // QuestClearType member.
        questClearType = (QuestClearType)Enum.Parse(typeof(QuestClearType), sheet.Cleartype, true);
    }
}
