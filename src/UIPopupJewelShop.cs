/*
 * Runs the jewel shop popup. Start fills in real-money prices from the store products and decides
 * whether today's cat bonus is still available. A purchase button starts a store purchase and
 * keeps the item index, which the success callback uses to pick the jewel count and the analytics
 * product type. A rewarded video grants the ad item's jewels instead. Both routes end in
 * PlayPurchaseEffect, which adds the jewels, plays the item's effect and refreshes the balance;
 * closing reports how far the player got in the ad flow.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Purchasing;

using System.Collections;

using CodeStage.AntiCheat.ObscuredTypes;


public class UIPopupJewelShop : Popup
{
    public ItemJewelShop[] itemNormal = new ItemJewelShop[3];
    public ItemJewelShop itemAd;
    public Text textCurJewel;

    public GameObject[] effPurchaseJewel = new GameObject[4];


    /// <summary>
    /// Stays -1 until a purchase is accepted; SuccessPurchase indexes itemNormal with it.
    /// </summary>
    int buyingItemIndex = -1;

    /// <summary>
    /// Serves as both the number of cat presses needed and the number of jewels granted.
    /// </summary>
    readonly int BONUS_JEWEL_BY_PRESS_CAT = 10;

    /// <summary>
    /// Set in Start when the last bonus was on another day, and cleared once the bonus is paid.
    /// </summary>
    bool canRecvBonusJewel;
    int catClickCount;

    public Animator AnimatorCat;

    static System.Action arw;

    /// <summary>
    /// Furthest step of the free-jewel ad flow reached so far, reported on close.
    /// </summary>
    AppEventManager.AdRewardReachedStep adRewardReachedStep;

    void Start()
    {
        adRewardReachedStep = AppEventManager.AdRewardReachedStep.Popup_Opened;
        textCurJewel.text = MonoSingleton<PlayerDataManager>.Inst.JewelCount.ToString();

        // Products are fetched by the same index as the item slots; a slot without a product keeps
        // its preset price text.
        for (int i = 0; i < itemNormal.Length; i++)
        {
            Product product = MonoSingleton<IAPManager>.Inst.GetProduct(i);

            if (product != null)
            {
                itemNormal[i].textJewelPrice.text = MonoSingleton<IAPManager>.Inst.GetPrettyLocalizedPriceString(product.metadata.localizedPriceString);
            }
        }

        // With nothing stored, the default is one day ago, so a first visit counts as a new day.
        string lastCatTouchStr = ObscuredPrefs.GetString("LastJewelShopBonus", System.DateTime.Now.AddDays(-1).ToString(System.Globalization.CultureInfo.InvariantCulture));
        // The stored value is written and read in the invariant culture's format, so the two
        // match whatever the device's culture.
        System.DateTime lastCatTouch = System.Convert.ToDateTime(lastCatTouchStr, System.Globalization.CultureInfo.InvariantCulture);

        if (Utils.IsDifferentDay(lastCatTouch))
        {
            this.canRecvBonusJewel = true;
        }

    }


    #region 콜백


    public void OnPressPurchaseButton(int index)
    {
        SoundSFX.Play(SFXIndex.Click);

        if (MonoSingleton<IRVManager>.Inst.CurrentNetStatus == IRVManager.NetworkStatus.Offline)
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
        }
        else
        {
			// Loading is shown and the index kept only when BuyProduct accepts the request;
			// OnPurchaseFailed hides the loading again.
			if( MonoSingleton<IAPManager>.Inst.BuyProduct(index, this.SuccessPurchase, this.OnPurchaseFailed) )
			{
            	MonoSingleton<UIManager>.Inst.ShowLoading();
            	buyingItemIndex = index;
			}
        }
    }

    public void OnPressShowAd()
    {
        SoundSFX.Play(SFXIndex.Click);

        if (MonoSingleton<IRVManager>.Inst.CurrentNetStatus == IRVManager.NetworkStatus.Offline)
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
        }
        else
        {
            // The step moves from Popup_Opened to this value here, and to Completed once the
            // reward callback runs.
            adRewardReachedStep = AppEventManager.AdRewardReachedStep.Clicked_ADWatching_Button;
            MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Free_Jewel, this.PurchaseJewelWithAd);
        }
    }

    void PurchaseJewelWithAd()
    {
        adRewardReachedStep = AppEventManager.AdRewardReachedStep.Completed;
        // Ad rewards reuse effect slot 0.
        StartCoroutine(PlayPurchaseEffect(0, itemAd.jewelCount, AppEventManager.EarnedBy.Reward_AD));
    }

    /// <summary>
    /// Marks the first real-money purchase ever in prefs, then grants the jewels and reports the
    /// purchase; the cast to StoreProductType relies on itemNormal being in store product order.
    /// </summary>
    void SuccessPurchase(PurchaseEventArgs e = null)
    {
        bool is1stPurchased = false;
        if( !PlayerPrefsX.GetBool( MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY, false ) )
        {
            is1stPurchased = true;
            PlayerPrefsX.SetBool( MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY, true );
        }
        
        StartCoroutine(PlayPurchaseEffect(buyingItemIndex, itemNormal[buyingItemIndex].jewelCount, AppEventManager.EarnedBy.Purchased_with_Real_Money));
        MonoSingleton<AppEventManager>.Inst.SendAppEventPurchases(
                                                                  itemNormal[buyingItemIndex].jewelCount, 
                                                                  itemNormal[buyingItemIndex].jewelPrice, 
                                                                  is1stPurchased,
                                                                  (IAPManager.StoreProductType)buyingItemIndex
                                                                  );
        
    }

    public void OnPurchaseFailed(PurchaseFailureReason reason = PurchaseFailureReason.Unknown)
    {
        MonoSingleton<UIManager>.Inst.HideLoading();
    }

    /// <summary>
    /// Jewels are added and loading hidden at once, but the balance text changes only when the
    /// effect's duration ends; the effect turns off at 2.083 s overall. For example, index 2
    /// updates the text at 1.083 s and hides the effect 1 s later.
    /// </summary>
    IEnumerator PlayPurchaseEffect(int index, int jewelCount, AppEventManager.EarnedBy earnedBy)
    {
        MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(jewelCount, earnedBy);
        MonoSingleton<UIManager>.Inst.HideLoading();

        effPurchaseJewel[index].SetActive(true);
        float duration = 1;

        if (index == 2)
        {
            duration = 1.083f;
        }
        else if (index >= 3)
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

        MonoSingleton<AppEventManager>.Inst.SendAppEventAdRewardConversionRate(AppEventManager.AdPlacement.Free_Jewel, adRewardReachedStep);    // 보석상점에서 광고보고 획득율 이벤트
    }

    /// <summary>
    /// Asks for confirmation first; only Yes calls RestorePurchases.
    /// </summary>
    public void OnPressRestorePurchase()
    {
        SimplePopup.SimplePopupManager.Instance.CreatePopup(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("ASK_POPUP_IOS_RESTORE_PURCHASE_MESSAGE"));
        SimplePopup.SimplePopupManager.Instance.AddButton("Yes", this.OnPressRestorePurchaseOKButton);
        SimplePopup.SimplePopupManager.Instance.AddButton("No", delegate() { Debug.Log("clicked on no"); });
        SimplePopup.SimplePopupManager.Instance.ShowPopup();
    }

    /// <summary>
    /// Each press animates the cat. While the bonus is available, exactly the tenth press grants
    /// it, stores the current time and opens the reward popup. After that the flag is cleared, so
    /// later presses only animate; the count lives in this popup instance.
    /// </summary>
    public void OnPressCat()
    {
        SoundSFX.Play(SFXIndex.GameStartButton_0);

        AnimatorCat.Play("CatBody");

        if (canRecvBonusJewel)
        {
            if (++catClickCount == this.BONUS_JEWEL_BY_PRESS_CAT)
            {
                canRecvBonusJewel= false;
                
                ObscuredPrefs.SetString("LastJewelShopBonus", System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));

                // 퍼시스턴트 저장
                MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel( this.BONUS_JEWEL_BY_PRESS_CAT, AppEventManager.EarnedBy.Jewel_Shop_Touch_Cat );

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
    #endregion
}
