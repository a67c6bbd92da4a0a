/*
 * Shows the daily jewel bonus. When the remaining count equals the number of rewards, only the
 * claim button shows; otherwise a rewarded-ad button, a close button and the remaining count show.
 * Start stores rewardJewelCount. Both the claim path and the ad path call RecvDailyBonus and show
 * that amount in the reward-jewel popup.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupDailyBonus : Popup
{
    public GameObject ObjMainPanel;

    public Text TextRewardJewelCount;

    public GameObject ObjButtonClaim;
    public GameObject ObjButtonViewAD;
    public GameObject ObjCloseButton;

    public Text TextRemainADCount;

    private int rewardJewelCount;

    // Start is called before the first frame update
    private void Start()
    {
        // The count is raised to at least 1, which keeps the reward index below the array length.
        var remainCount = Mathf.Max(1, MonoSingleton<PlayerDataManager>.Inst.GetDailyBonusRemainCount());
        if (remainCount == MonoSingleton<PlayerDataManager>.Inst.dailyBonusRewardJewelCounts.Length)
        {
            ObjButtonClaim.SetActive(true);
            ObjButtonViewAD.SetActive(false);
            ObjCloseButton.SetActive(false);
        }
        else
        {
            ObjButtonClaim.SetActive(false);
            ObjButtonViewAD.SetActive(true);
            ObjCloseButton.SetActive(true);
            TextRemainADCount.text = remainCount.ToString();
            MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADPrompt(
                AppEventManager.AdPlacement.Daily_Bonus);
        }

        // Rewards are taken from the front as the count falls: with three rewards, 3 remaining
        // picks index 0 and 1 remaining picks index 2.
        rewardJewelCount =
            MonoSingleton<PlayerDataManager>.Inst.dailyBonusRewardJewelCounts[
                MonoSingleton<PlayerDataManager>.Inst.dailyBonusRewardJewelCounts.Length - remainCount];
        TextRewardJewelCount.text = "+" + rewardJewelCount;

        // 팝업 오픈 트윈
        ObjMainPanel.transform.DOScale(0.4f, 0.4f).From().SetEase(Ease.OutBack);
    }

    public void OnPressCloseButtonByUser()
    {
        SoundSFX.Play(SFXIndex.Click);

        OnEventClose();
    }

    public void OnPressClaim()
    {
        SoundSFX.Play(SFXIndex.Click);

        MonoSingleton<PlayerDataManager>.Inst.RecvDailyBonus();
        OnEventClose();

        var popup =
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupRewardJewel) as UIPopupRewardJewel;
        if (popup)
            popup.SetData(rewardJewelCount, UIPopupRewardJewel.ByWhere.DailyBonus);
    }

    private void OnRewardedByAD()
    {
        MonoSingleton<PlayerDataManager>.Inst.RecvDailyBonus();
        OnEventClose();
        // Only the ad path also tells inAppPackageData that jewels were earned by watching an ad.
        MonoSingleton<UIManager>.Inst.inAppPackageData.OnEventRewardJewelByWatchAD();
        var popup =
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupRewardJewel) as UIPopupRewardJewel;
        if (popup)
            popup.SetData(rewardJewelCount, UIPopupRewardJewel.ByWhere.DailyBonus);
    }

    public void OnPressViewAD()
    {
        MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Daily_Bonus, OnRewardedByAD);
    }
}
