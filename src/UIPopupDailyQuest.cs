/*
 * Lists today's three quests from QuestManager with localized text, progress and jewel rewards,
 * plus an all-clear reward that a rewarded ad can double. Start fills the text once. RefreshView
 * sets the claim buttons, completed marks and all-clear state from whether each reward was taken,
 * and runs again after each quest claim and when the app resumes. Each claim asks QuestManager to
 * grant the reward, then opens the reward-jewel popup with the amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupDailyQuest : Popup
{
    /// <summary>
    /// NUM_MISSION sizes the field arrays and bounds both loops, so each assigned array and
    /// questDatas must hold at least three entries.
    /// </summary>
    private static int NUM_MISSION = 3;

    public Text[] TextTitle = new Text[NUM_MISSION];
    public Text[] TextDesc = new Text[NUM_MISSION];
    public Text[] TextRewardJewelCount = new Text[NUM_MISSION];
    public Text[] TextMissionProgress = new Text[NUM_MISSION];

    public Text TextAllCompleteRewardJewelCount;
    public Text TextAllMissionProgress;

    public GameObject ObjShareButton;

    public GameObject[] ObjButtonsClaim = new GameObject[NUM_MISSION];
    public GameObject[] ObjInfoCompleted = new GameObject[NUM_MISSION];
    public GameObject[] ObjsActiveByAllComplete;
    public GameObject ObjInfoAllCompleted;

    public Button ButtonAllCompleteReward;

    // Use this for initialization
    private void Start()
    {
        for (var i = 0; i < ObjsActiveByAllComplete.Length; i++) ObjsActiveByAllComplete[i].SetActive(false);
        ObjShareButton.SetActive(false);

        QuestSheetCustomData csvQuest; // 미션 개별 데이터
        QuestData retData; // 진행 데이터
        var countMissionReached = 0;
        for (var i = 0; i < NUM_MISSION; i++)
        {
            retData = MonoSingleton<QuestManager>.Inst.TodayQuestData.questDatas[i];
            csvQuest =
                MonoSingleton<QuestManager>.Inst.GetQuestSheetCustomData(retData.index);
            // 로컬라이징 처리
            MonoSingleton<LocalizingStringManager>.Inst.SetFont(TextTitle[i]);
            MonoSingleton<LocalizingStringManager>.Inst.SetFont(TextDesc[i]);
            MonoSingleton<LocalizingStringManager>.Inst.SetFont(TextMissionProgress[i]);
            TextTitle[i].text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("QUEST_TITLE_" +
                csvQuest.Cleartype);
            TextDesc[i].text =
                string.Format(
                    MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("QUEST_DESC_" + csvQuest.Cleartype),
                    csvQuest.Param1);
            //  END 로컬라이징 처리
            TextRewardJewelCount[i].text = csvQuest.Jewel.ToString();
            // Param1 is the quest's target, so this reads as progress over target, for example "2
            // / 5".
            TextMissionProgress[i].text = string.Format("{0} / {1}", retData.progress, csvQuest.Param1);

            // A share quest's share button is moved onto its claim button's position, so the two
            // share one spot; RefreshView hides the share button once that quest is reached or
            // claimed.
            if (csvQuest.questClearType ==
                QuestClearType.SHARE_WITH_FRIENDS)
            {
                ObjShareButton.SetActive(true);
                ObjShareButton.transform.position = ObjButtonsClaim[i].transform.position;
            }

            // This counts quests whose target is reached, claimed or not, while RefreshView counts
            // only claimed ones.
            if (retData.progress >= csvQuest.Param1)
                countMissionReached++;
        }

        //  올클리어 보상
        TextAllCompleteRewardJewelCount.text =
            MonoSingleton<PlayerDataManager>.Inst.dailyQuestAllClearRewardJewelCount.ToString();
        TextAllMissionProgress.text = string.Format("{0} / {1}", countMissionReached, NUM_MISSION);

        RefreshView();
    }

    private void RefreshView()
    {
        QuestSheetCustomData csvQuest; // 미션 개별 데이터
        QuestData retData; // 진행 데이터
        var countMissionComplete = 0;
        for (var i = 0; i < NUM_MISSION; i++)
        {
            retData = MonoSingleton<QuestManager>.Inst.TodayQuestData.questDatas[i];
            csvQuest =
                MonoSingleton<QuestManager>.Inst.GetQuestSheetCustomData(retData.index);

            // A quest that is neither claimed nor reached keeps its claim button in whatever state
            // the scene set.
            ObjInfoCompleted[i].SetActive(retData.isRecvReward);
            if (retData.isRecvReward)
            {
                ObjButtonsClaim[i].SetActive(false);
                countMissionComplete++;
                if (csvQuest.questClearType ==
                    QuestClearType.SHARE_WITH_FRIENDS) ObjShareButton.SetActive(false);
            }
            else if (retData.progress >= csvQuest.Param1)
            {
                ObjButtonsClaim[i].SetActive(true);
                if (csvQuest.questClearType ==
                    QuestClearType.SHARE_WITH_FRIENDS) ObjShareButton.SetActive(false);
            }
        }

        ObjInfoAllCompleted.SetActive(false);
        // The all-clear objects show only when all three quest rewards were claimed. The button is
        // then disabled if the all-clear reward was already taken; otherwise the ad prompt is
        // sent.
        if (countMissionComplete == NUM_MISSION)
        {
            for (var i = 0; i < ObjsActiveByAllComplete.Length; i++)
                ObjsActiveByAllComplete[i].SetActive(true);

            if (MonoSingleton<QuestManager>.Inst.TodayQuestData.isAllCompleteRecvReward)
            {
                ObjInfoAllCompleted.SetActive(true);
                ButtonAllCompleteReward.interactable = false;
            }
            else
            {
                // The double-reward ad is offered.
                MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADPrompt(
                    AppEventManager.AdPlacement.Daily_Quest);
            }
        }
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void OnApplicationPause(bool pause)
    {
        // Resuming re-reads the quest data so the buttons match any progress made while the app
        // was paused.
        if (!pause) RefreshView();
    }

    public void OnPressButtonShare()
    {
        SoundSFX.Play(SFXIndex.Click);

        MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupShareWithFriends,
            MonoSingleton<UIManager>.Inst
                .OnShareWithFriends);
    }

    /* Quest 보상 받기 */
    public void OnPressRecvRewardQuest(int index)
    {
        // The sheet row is looked up before RecvReward; the following RefreshView hides this claim
        // button and shows its completed mark.
        var retData = MonoSingleton<QuestManager>.Inst.TodayQuestData.questDatas[index];
        var dataQuest = MonoSingleton<QuestManager>.Inst.GetQuestSheetCustomData(retData.index);

        MonoSingleton<QuestManager>.Inst.RecvReward(index);
        RefreshView();

        var popup =
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupRewardJewel) as UIPopupRewardJewel;
        popup.SetData(dataQuest.Jewel, UIPopupRewardJewel.ByWhere.RewardDailyQuest);
    }

    /* 올클리어 보상 받기 */
    public void OnPressRecvRewardAllComplete()
    {
        // The false argument is the single-reward path, and the popup shows the base all-clear
        // count.
        MonoSingleton<QuestManager>.Inst.RecvAllCompleteReward(false);
        OnEventClose();

        var popup =
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupRewardJewel) as UIPopupRewardJewel;
        popup.SetData(MonoSingleton<PlayerDataManager>.Inst.dailyQuestAllClearRewardJewelCount,
            UIPopupRewardJewel.ByWhere.RewardDailyQuest);
    }

    /* 올클리어 - 2배 보상 받기 */
    public void OnPressRecvRewardAllCompleteByAD()
    {
        MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Daily_Quest, () =>
        {
            // The true argument marks the doubled reward, and the popup shows twice the base count
            // with the ETC source.
            MonoSingleton<QuestManager>.Inst.RecvAllCompleteReward(true);
            OnEventClose();

            var popup =
                MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupRewardJewel) as UIPopupRewardJewel;
            popup.SetData(MonoSingleton<PlayerDataManager>.Inst.dailyQuestAllClearRewardJewelCount * 2,
                UIPopupRewardJewel.ByWhere.ETC);
        });
    }

    /// <summary>
    /// Every close, including both all-clear claims, plays the click sound.
    /// </summary>
    public override void OnEventClose()
    {
        SoundSFX.Play(SFXIndex.Click);

        base.OnEventClose();
    }
}
