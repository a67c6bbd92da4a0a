/*
 * Offers the player a revive with an eight-second countdown; when the countdown runs out, the
 * player goes to the game result and the lobby. Start picks which revive buttons show, shows the
 * points still needed for the next tier or the song's best score, and sets a jewel price that
 * doubles with each retry. The ad and jewel-shop paths stop the countdown and pass DecreaseTime
 * along so it can restart. adRewardReachedStep records how far the ad path got and is reported on
 * close.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupContinueGame : Popup
{
    public Image imgGaugeTime;

    public Text textRemainTime;

    public Text textRemainScoreByNextTier;

    public GridLayoutGroup gridLayout;

    public GameObject objReviveNowDesc, objNewBest;

    [Header("Buttons")] public GameObject objReviveForAdButton;

    public GameObject objReviveForJewel, objReviveForFree;

    public Text textPriceOfRevive;

    public GameObject[] ObjTierStar = new GameObject[3];
    public GameObject[] ObjTierCrown = new GameObject[3];

    private Coroutine decreaseTime;
    private readonly float forceQuitTime = 8f;

    private readonly int basePriceOfRevive = 5;
    private AppEventManager.AdRewardReachedStep adRewardReachedStep;
    private int priceOfRevive = 5;


    private void Start()
    {
        MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel(5);
        adRewardReachedStep = AppEventManager.AdRewardReachedStep.Popup_Opened;

        DecreaseTime();
        objReviveNowDesc.SetActive(false);
        foreach (var go in ObjTierCrown)
            go.SetActive(false);
        foreach (var go in ObjTierStar)
            go.SetActive(false);

        // Only a run with no tier reached and no retries yet gets the free revive on its own.
        // Every other case hides the free button, leaves the ad and jewel buttons as the scene set
        // them, and sends the ad-prompt event.
        if (MonoSingleton<GameManager>.Inst.tier == -1 &&
            MonoSingleton<GameManager>.Inst.retryCount == 0)
        {
            objReviveForFree.SetActive(true);
            objReviveForAdButton.SetActive(false);
            objReviveForJewel.SetActive(false);
        }
        else
        {
            objReviveForFree.SetActive(false);
            MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADPrompt(
                AppEventManager.AdPlacement.Continue);
        }


        // The next tier is clamped to 0..5, so listScoreByEachTier needs at least six entries;
        // tier -1 targets tier 0, and tier 4 targets tier 5.
        var nextTierNumber = Mathf.Clamp(MonoSingleton<GameManager>.Inst.tier + 1, 0,
            5);
        var remainScoreByNextTier =
            MonoSingleton<SongParser>.Inst.listScoreByEachTier[nextTierNumber] -
            MonoSingleton<GameManager>.Inst.orgScore;

        if (remainScoreByNextTier > 0)
        {
            MonoSingleton<LocalizingStringManager>.Inst.SetFont(textRemainScoreByNextTier);
            textRemainScoreByNextTier.text = string.Format(
                MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("POPUP_GAME_CONTINUE_NEED_SCORE"),
                remainScoreByNextTier);

            if (nextTierNumber < 3)
            {
                gridLayout.cellSize = new Vector2(130, 123);

                // Tiers 0 to 2 light the stars up to the next tier: next tier 1 turns on stars 0
                // and 1.
                for (var i = 0; i < ObjTierStar.Length; i++)
                    if (i <= nextTierNumber)
                        ObjTierStar[i].SetActive(true);
            }
            else if (nextTierNumber < 6)
            {
                gridLayout.cellSize = new Vector2(143, 115);

                // Tiers 3 to 5 map to crowns by remainder: next tier 4 gives 4 % 3 = 1, turning on
                // crowns 0 and 1.
                for (var i = 0; i < ObjTierCrown.Length; i++)
                    if (i <= nextTierNumber % 3)
                        ObjTierCrown[i].SetActive(true);
            }
        }
        else if (MonoSingleton<GameManager>.Inst.curScore >
                 MonoSingleton<SongParser>.Inst.curMusic.HighestScore)
        {
            // The next tier's score is already passed and the score beats the song's best, so the
            // need-score line's parent is hidden and the revive-now text is shown instead.
            textRemainScoreByNextTier.transform.parent.gameObject.SetActive(false);
            objReviveNowDesc.SetActive(true);
        }
        else
        {
            MonoSingleton<LocalizingStringManager>.Inst.SetFont(textRemainScoreByNextTier);
            textRemainScoreByNextTier.text = string.Format(
                MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("POPUP_GAME_CONTINUE_NEED_SCORE"),
                MonoSingleton<SongParser>.Inst.curMusic.HighestScore -
                MonoSingleton<GameManager>.Inst.curScore);
            objNewBest.SetActive(true);
        }

        // The price starts at 5, doubles per retry and is capped at 160: retries 0, 1 and 2 cost
        // 5, 10 and 20, and five or more retries cost 160.
        priceOfRevive = Mathf.Min(10 * 16,
            basePriceOfRevive * (int)Mathf.Pow(2, MonoSingleton<GameManager>.Inst.retryCount));
        textPriceOfRevive.text = "x" + priceOfRevive;
    }

    private void DecreaseTime()
    {
        // Each call starts a new coroutine from the full eight seconds instead of resuming the old
        // one. The this != null check uses Unity's destroyed-object comparison, so a callback that
        // arrives after destruction starts nothing.
        if (this != null) decreaseTime = StartCoroutine(processDecreaseTime());
    }

    private IEnumerator processDecreaseTime()
    {
        var t = forceQuitTime;
        while (t > 0)
        {
            t -= Time.deltaTime;
            imgGaugeTime.fillAmount = t / forceQuitTime;
            // The label rounds the remaining time up, so 7.3 seconds shows 8 and the last fraction
            // of a second shows 1.
            textRemainTime.text = ((int)t + 1).ToString();
            yield return null;
        }

        OnPressButtonGotoLobby();
    }

    // Ok 버튼을 누르면 팝업 닫음
    public void OnPressButtonGotoLobby()
    {
        OnEventClose();

        var popup =
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupGameResult) as UIPopupGameResult;
        popup.SetData(MonoSingleton<GameManager>.Inst.tier,
            MonoSingleton<GameManager>.Inst.curScore,
            MonoSingleton<GameManager>.Inst.savedJewel, (int)MonoSingleton<GameManager>.Inst.curBPM,
            MonoSingleton<GameManager>.Inst.retryCount, MonoSingleton<GameManager>.Inst.gameMode);

        MonoSingleton<PlayerDataManager>.Inst.CheckInterstitalAD();

        MonoSingleton<SceneControlManager>.Inst.LoadScene(SceneType.Lobby);
    }

    /* 부활하기 - AD */
    public void OnPressButtonReviveForAD()
    {
        SoundSFX.Play(SFXIndex.Click);

        if (decreaseTime != null) StopCoroutine(decreaseTime);

        if (MonoSingleton<IRVManager>.Inst.CurrentNetStatus == IRVManager.NetworkStatus.Offline)
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline, null, null, DecreaseTime);
        }
        else
        {
            adRewardReachedStep = AppEventManager.AdRewardReachedStep.Clicked_ADWatching_Button;
            // The lambda revives when the reward is granted; DecreaseTime is the other callback
            // and restarts the countdown when invoked.
            MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Continue,
                () => { Revive(true); }, DecreaseTime);
        }
    }

    /* 부활하기 - Jewel */
    public void OnPressButtonReviveForJewel()
    {
        SoundSFX.Play(SFXIndex.Click);

        // DecreaseJewel returns whether the jewels were spent. On false, the jewel shop opens with
        // DecreaseTime as its callback and the countdown stops.
        if (MonoSingleton<PlayerDataManager>.Inst.DecreaseJewel(priceOfRevive,
            AppEventManager.Category.Continue))
        {
            SoundSFX.Play(SFXIndex.UseJewelInGame);

            MonoSingleton<GameManager>.Inst.StartCoroutine(
                MonoSingleton<GameManager>.Inst.PlayEffectDecreaseJewel());
            Revive(false);
        }
        else
        {
            AppEventManager.m_TempBox.jewelCategory = AppEventManager.NeededJewelsForWhat.Continue;
            MonoSingleton<PlayerDataManager>.Inst.OpenJewelShopPopup(DecreaseTime);

            if (decreaseTime != null) StopCoroutine(decreaseTime);
        }
    }

    public void OnPressOneTimeFree()
    {
        SoundSFX.Play(SFXIndex.Click);

        // A price of 0 makes Revive label the event "Free" and send 0 as the amount.
        priceOfRevive = 0;
        Revive(false);
    }

    private void Revive(bool isReviveForAd)
    {
        OnEventOK();
        MonoSingleton<AppEventManager>.Inst.SendAppEventGameContinued(MonoSingleton<GameManager>.Inst.tier,
            (int)MonoSingleton<GameManager>.Inst.curBPM, MonoSingleton<GameManager>.Inst.retryCount,
            isReviveForAd ? "AD" : priceOfRevive == 0 ? "Free" : "Jewel", isReviveForAd ? 0 : priceOfRevive,
            MonoSingleton<SongParser>.Inst.curMusic.musicTitle, MonoSingleton<SongParser>.Inst.curMusic.index);
        // The step is set to Completed before OnEventClose because its override reports the step;
        // the reverse order would report the clicked step.
        if (isReviveForAd)
            adRewardReachedStep = AppEventManager.AdRewardReachedStep.Completed;
        OnEventClose();
        if (isReviveForAd)
            MonoSingleton<UIManager>.Inst.WatchedADInGamePlay = true;
    }

    /// <summary>
    /// Every close, including the timeout and lobby route, sends the conversion event with the
    /// furthest ad step reached: Popup_Opened, Clicked_ADWatching_Button or Completed.
    /// </summary>
    public override void OnEventClose()
    {
        base.OnEventClose();
        MonoSingleton<AppEventManager>.Inst.SendAppEventAdRewardConversionRate(AppEventManager.AdPlacement.Continue,
            adRewardReachedStep);
    }
}
