/*
 * Shows a discounted gem shop: three paid items priced from discount store products next to their
 * normal prices, a rewarded-ad item, and a cat that gives a daily bonus. Purchases go through
 * IAPManager with this popup's callbacks, and buyingItemIndex carries the chosen slot from the
 * button press into SuccessPurchase. Paid and ad rewards both end in PlayPurchaseEffect, which
 * credits the gems, hides the loading screen and plays a timed effect. adRewardReachedStep records
 * how far the ad flow got and is reported when the popup closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class UIPopupJewelShopDiscount : Popup
{
    public Text textCurJewel;

    /// <summary>
    /// Paid item slots. Slot i shows products Jewel1 + i and JewelDiscount2_1 + i, so both enum
    /// groups must list their items in the same order.
    /// </summary>
    public ItemJewelShop[] itemNormal = new ItemJewelShop[3];
    public ItemJewelShop itemAd;

    public Animator AnimatorCat;

    /// <summary>
    /// Purchase effects, picked by index in PlayPurchaseEffect. Paid items use their slot index and
    /// the ad item uses 0.
    /// </summary>
    public GameObject[] effPurchaseJewel = new GameObject[4];

    /// <summary>
    /// Slot of the paid item being bought. It is set before BuyProduct so that SuccessPurchase
    /// knows which item to reward, and it stays -1 until a purchase starts.
    /// </summary>
    int buyingItemIndex = -1;

    /// <summary>
    /// True when the last cat bonus was on a different day. It is cleared once the bonus is
    /// granted, so the bonus is given at most once per open popup.
    /// </summary>
    bool canRecvBonusJewel = false;

    readonly int BONUS_JEWEL_BY_PRESS_CAT = 10;
    /// <summary>
    /// Counts cat presses only while the bonus is available; reaching exactly
    /// BONUS_JEWEL_BY_PRESS_CAT grants it.
    /// </summary>
    int catClickCount = 0;

    //. appsflyer
    AppEventManager.AdRewardReachedStep adRewardReachedStep;

    void Start()
    {
        ///. appsflyer
        adRewardReachedStep = AppEventManager.AdRewardReachedStep.Popup_Opened;

        textCurJewel.text = MonoSingleton<PlayerDataManager>.Inst.JewelCount.ToString();
        for (int i = 0; i < itemNormal.Length; ++i)
        {
            // The normal product's price is shown as the price before the discount. A missing
            // product leaves the text as it was set in the scene.
            var product = MonoSingleton<IAPManager>.Inst.GetProduct((int)IAPManager.StoreProductType.Jewel1 + i);
            if (product != null)
            {
                itemNormal[i].textPrevDiscountPrice.text = MonoSingleton<IAPManager>.Inst.GetPrettyLocalizedPriceString(product.metadata.localizedPriceString);
            }

            product = MonoSingleton<IAPManager>.Inst.GetProduct((int)IAPManager.StoreProductType.JewelDiscount2_1 + i);
            if (product != null)
            {
                itemNormal[i].textJewelPrice.text = MonoSingleton<IAPManager>.Inst.GetPrettyLocalizedPriceString(product.metadata.localizedPriceString);
            }
        }

        // With no saved date, the default is one day before now, so the first open compares
        // against yesterday.
        string lastJewelShopBonus = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("LastJewelShopBonus", DateTime.Now.AddDays(-1).ToString(CultureInfo.InvariantCulture));
        // The stored value is parsed in the invariant culture's format, the same one
        // DateTime.ToString used when saving it.
        DateTime dt = Convert.ToDateTime(lastJewelShopBonus, CultureInfo.InvariantCulture);
        if (Utils.IsDifferentDay(dt))
        {
            canRecvBonusJewel = true;
        }
    }

    public void OnPressPurchaseButton(int index)
    {
        SoundSFX.Play(SFXIndex.Click);

        // When offline, the offline popup opens instead, and no purchase or loading screen starts.
        if (IRVManager.NetworkStatus.Offline == MonoSingleton<IRVManager>.Inst.CurrentNetStatus)
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
            return;
        }

        buyingItemIndex = index;
        // The loading screen shows only if BuyProduct accepted the request. It is hidden again by
        // OnPurchaseFailed or by PlayPurchaseEffect.
        if (MonoSingleton<IAPManager>.Inst.BuyProduct((int)IAPManager.StoreProductType.JewelDiscount2_1 + index, SuccessPurchase, OnPurchaseFailed))
        {
            MonoSingleton<UIManager>.Inst.ShowLoading();
        }
    }

    public void OnPressShowAd()
    {
        SoundSFX.Play(SFXIndex.Click);

        if (IRVManager.NetworkStatus.Offline == MonoSingleton<IRVManager>.Inst.CurrentNetStatus)
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
            return;
        }

        //. appsflyer
        adRewardReachedStep = AppEventManager.AdRewardReachedStep.Clicked_ADWatching_Button;

        // PurchaseJewelWithAd runs only when the ad reports a reward; it moves the tracked step to
        // Completed.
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

        StartCoroutine(PlayPurchaseEffect(0, itemAd.jewelCount, AppEventManager.EarnedBy.Reward_AD));
    }

    void SuccessPurchase(PurchaseEventArgs e = null)
    {
        //. appsflyer
        bool isFirstPurchase = false;
        // The first-purchase flag is read before it is set, so only the very first paid purchase
        // on this device reports true.
        if (!PlayerPrefsX.GetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY))
        {
            isFirstPurchase = true;
            PlayerPrefsX.SetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY, true);
        }
        // buyingItemIndex picks both the gem amount and the effect. For example, slot 2 plays
        // effPurchaseJewel[2] with the 1.083 s timing.
        StartCoroutine(PlayPurchaseEffect(buyingItemIndex, itemNormal[buyingItemIndex].jewelCount, AppEventManager.EarnedBy.Purchased_with_Real_Money));

        MonoSingleton<AppEventManager>.Inst.SendAppEventPurchases
        (
            itemNormal[buyingItemIndex].jewelCount //. 구매로 획득한 재화량                                                            //. int gainedJewelCount
            , itemNormal[buyingItemIndex].jewelPrice
            , isFirstPurchase
            , IAPManager.StoreProductType.JewelDiscount2_1 + buyingItemIndex
        );
    }

    public void OnPurchaseFailed(PurchaseFailureReason reason = PurchaseFailureReason.Unknown)
    {
        MonoSingleton<UIManager>.Inst.HideLoading();
    }

    IEnumerator PlayPurchaseEffect(int index, int jewelCount, AppEventManager.EarnedBy earnedBy)
    {
        ///. AppsFlyer
        MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(jewelCount, earnedBy);

        MonoSingleton<UIManager>.Inst.HideLoading();

        effPurchaseJewel[index].SetActive(true);
        // The gem text updates partway through, and the effect always ends 2.083 s after it
        // starts. Index 0 or 1 waits 1 s, then 1.083 s. Index 2 waits 1.083 s, then 1 s. Index 3
        // or above waits 1.417 s, then 0.666 s.
        float duration = 1f;
        if (2 == index)
        {
            duration = 1.083f;
        }
        else if (3 <= index)
        {
            duration = 1.417f;
        }
        yield return new WaitForSeconds(duration);
        textCurJewel.text = MonoSingleton<PlayerDataManager>.Inst.JewelCount.ToString();

        yield return new WaitForSeconds(2.083f - duration);
        effPurchaseJewel[index].SetActive(false);
    }

    public override void OnEventClose()
    {
        base.OnEventClose();
        SoundSFX.Play(SFXIndex.Click);
        // Reports the furthest ad step reached while the popup was open: Popup_Opened,
        // Clicked_ADWatching_Button or Completed.
        MonoSingleton<AppEventManager>.Inst.SendAppEventAdRewardConversionRate
        (
            AppEventManager.AdPlacement.Free_Jewel
            , adRewardReachedStep
        );
    }

    //. #IAP_RESTORE_PURCHASE
    public void OnPressRestorePurchase()
    {
        // Asks before restoring. Only Yes calls RestorePurchases; No only writes a log line.
        SimplePopup.SimplePopupManager.Instance.CreatePopup(
                        MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("ASK_POPUP_IOS_RESTORE_PURCHASE_MESSAGE")
                        );
        SimplePopup.SimplePopupManager.Instance.AddButton("Yes", OnPressRestorePurchaseOKButton);
        SimplePopup.SimplePopupManager.Instance.AddButton("No", () => { Debug.Log("clicked on no"); });
        SimplePopup.SimplePopupManager.Instance.ShowPopup();
    }

    public void OnPressCat()
    {
        SoundSFX.Play(SFXIndex.GameStartButton_0);
        AnimatorCat.Play("CatBody");

        if(canRecvBonusJewel)
        {
            ++catClickCount;
            // Example: on a new day, the tenth press clears the flag, saves now as the last bonus
            // time, adds 10 gems and opens the reward popup. Later presses only animate the cat.
            if(BONUS_JEWEL_BY_PRESS_CAT == catClickCount)
            {
                canRecvBonusJewel = false;
                // Saved in the invariant culture so that Start can parse it back.
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("LastJewelShopBonus", DateTime.Now.ToString(CultureInfo.InvariantCulture));
                MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(BONUS_JEWEL_BY_PRESS_CAT, AppEventManager.EarnedBy.Jewel_Shop_Touch_Cat);
                UIPopupRewardJewel rewardJewelPopup = MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupRewardJewel) as UIPopupRewardJewel;
                if (rewardJewelPopup)
                {
                    rewardJewelPopup.SetData(BONUS_JEWEL_BY_PRESS_CAT, UIPopupRewardJewel.ByWhere.ETC);
                }
                textCurJewel.text = MonoSingleton<PlayerDataManager>.Inst.JewelCount.ToString();
            }
        }
    }

    void OnPressRestorePurchaseOKButton()
    {
        MonoSingleton<IAPManager>.Inst.RestorePurchases();
    }
}
