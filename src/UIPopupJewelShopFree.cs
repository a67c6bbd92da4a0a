/*
 * Free gem popup whose only item is a rewarded ad. The reward callback credits itemAd.jewelCount
 * and plays a single effect, updating the gem text partway through. adRewardReachedStep tracks how
 * far the ad flow got and is sent when the popup closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupJewelShopFree : Popup
{
    public Text textCurJewel;
    public ItemJewelShop itemAd;
    public GameObject effPurchaseJewel;

    //. appsflyer
    AppEventManager.AdRewardReachedStep adRewardReachedStep;

    void Start()
    {
        ///. appsflyer
        adRewardReachedStep = AppEventManager.AdRewardReachedStep.Popup_Opened;

        textCurJewel.text = MonoSingleton<PlayerDataManager>.Inst.JewelCount.ToString();
    }

    public void OnPressShowAd()
    {
        SoundSFX.Play(SFXIndex.Click);

        // When offline, the offline popup opens and no ad is requested.
        if (IRVManager.NetworkStatus.Offline == MonoSingleton<IRVManager>.Inst.CurrentNetStatus)
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
            return;
        }

        //. appsflyer
        adRewardReachedStep = AppEventManager.AdRewardReachedStep.Clicked_ADWatching_Button;

        // PurchaseJewelWithAd runs only when the ad grants its reward.
        MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd
        (
            AppEventManager.AdPlacement.Free_Jewel
            , PurchaseJewelWithAd
        );
    }

    void PurchaseJewelWithAd()
    {
        //. appsflyer
        adRewardReachedStep = AppEventManager.AdRewardReachedStep.Completed;

        // Called with index 0, so the effect runs 1 s before the gem text updates and 1.083 s
        // after.
        StartCoroutine(PlayPurchaseEffect(0, itemAd.jewelCount, AppEventManager.EarnedBy.Reward_AD));
    }

    IEnumerator PlayPurchaseEffect(int index, int jewelCount, AppEventManager.EarnedBy earnedBy)
    {
        // Gems are credited before the effect, as in the discount shop, so closing the popup
        // early can't lose them.
        ///. AppsFlyer
        MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(jewelCount, earnedBy);
        MonoSingleton<UIManager>.Inst.HideLoading();
        effPurchaseJewel.SetActive(true);
        // Index 2 or 3 changes how the fixed 2.083 s effect is split; any other index uses 1 s.
        float duration = 1f;
        if (2 == index)
        {
            duration = 1.083f;
        }
        else if (3 == index)
        {
            duration = 1.417f;
        }

        yield return new WaitForSeconds(duration);
        textCurJewel.text = MonoSingleton<PlayerDataManager>.Inst.JewelCount.ToString();

        yield return new WaitForSeconds(2.083f - duration);
        effPurchaseJewel.SetActive(false);
    }

    public override void OnEventClose()
    {
        base.OnEventClose();
        SoundSFX.Play(SFXIndex.Click);
        // Sends the furthest ad step reached: opened, clicked or completed.
        MonoSingleton<AppEventManager>.Inst.SendAppEventAdRewardConversionRate
        (
            AppEventManager.AdPlacement.Free_Jewel
            , adRewardReachedStep
        );
    }
}
