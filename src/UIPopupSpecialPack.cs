/*
 * Sells an in-app package chosen by PackageIndex, reading its reward count and gems from the
 * package sheet data held by UIManager. Start fills in the description, gem count and prices.
 * Buying goes through IAPManager; on success the package is recorded, the purchase is reported,
 * and a buy effect plays for 1.24 s with input blocked. The popup then closes itself and refreshes
 * the tile collection popup if that popup is on top. Start and OnEventClose are virtual so
 * subclasses can extend setup and closing.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using CodeStage.AntiCheat.ObscuredTypes;

public class UIPopupSpecialPack : Popup
{
    public int PackageIndex;
    public Text TextDesc;
    public Text TextOrgPrice;
    public Text TextPrice;
    public Text TextRewardJewel;
    public GameObject ObjBuyEffect;
    public GameObject ObjMainPanel;
    public Text TextDiscount;

    int buyingItemIndex;

    public virtual void Start()
    {
        ObjMainPanel.transform.DOScale(0.2f, 0.5f).From().SetEase(Ease.InOutBack);

        MonoSingleton<LocalizingStringManager>.Inst.SetFont(TextDesc);
        // Package 3's text takes two format arguments, the reward count and then the gems; the
        // others take only the reward count.
        if (3 == PackageIndex)
        {
            TextDesc.text = string.Format(
            MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("IN_APP_PACKAGE_DESC_" + PackageIndex)
            , MonoSingleton<UIManager>.Inst.inAppPackageData.dicPackageSheetData[PackageIndex].Rewardlist.Length,
            MonoSingleton<UIManager>.Inst.inAppPackageData.dicPackageSheetData[PackageIndex].Jewel
            );
        }
        else
        {
            TextDesc.text = string.Format(
            MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("IN_APP_PACKAGE_DESC_" + PackageIndex)
            , MonoSingleton<UIManager>.Inst.inAppPackageData.dicPackageSheetData[PackageIndex].Rewardlist.Length
            );
        }

        if (TextRewardJewel)
        {
            // Zero gems leaves the scene text unchanged.
            if (0 < MonoSingleton<UIManager>.Inst.inAppPackageData.dicPackageSheetData[PackageIndex].Jewel)
            {
                TextRewardJewel.text = MonoSingleton<UIManager>.Inst.inAppPackageData.dicPackageSheetData[PackageIndex].Jewel.ToString();
            }
        }

        // PackageIndex starts at 1, so package 1 maps to Package_Sale2_1.
        var product = MonoSingleton<IAPManager>.Inst.GetProduct((int)IAPManager.StoreProductType.Package_Sale2_1 + (PackageIndex - 1));
        if (product != null)
        {
            // The original price is twice the localized price, so 3.00 shows as 6 after the
            // currency code.
            float orgPrice = (float)product.metadata.localizedPrice / (50 / 100f);

            if (TextOrgPrice != null)
            {
                TextOrgPrice.text = product.metadata.isoCurrencyCode + " " + orgPrice;
            }
            TextPrice.text = MonoSingleton<IAPManager>.Inst.GetPrettyLocalizedPriceString(product.metadata.localizedPriceString);
        }

        if (TextDiscount != null)
        {
            TextDiscount.text = "80%";
        }
    }

    void Update()
    {
    }

    public void OnEventPressBuy()
    {
        SoundSFX.Play(SFXIndex.Click);

        if (IRVManager.NetworkStatus.Offline == MonoSingleton<IRVManager>.Inst.CurrentNetStatus)
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
            return;
        }

        // Same mapping as in Start. It is stored for the price lookup and the purchase report in
        // SuccessPurchase.
        buyingItemIndex = (PackageIndex - 1) + (int)IAPManager.StoreProductType.Package_Sale2_1;

        // Loading shows only if the request is accepted; SuccessPurchase or OnPurchaseFailed hides
        // it.
        if (MonoSingleton<IAPManager>.Inst.BuyProduct(buyingItemIndex, SuccessPurchase, OnPurchaseFailed))
        {
            MonoSingleton<UIManager>.Inst.ShowLoading();
        }
    }

    void SuccessPurchase(PurchaseEventArgs e = null)
    {
        //. appsflyer
        bool isFirstPurchase = false;
        if (!PlayerPrefsX.GetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY))
        {
            isFirstPurchase = true;
            PlayerPrefsX.SetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY, true);
        }

        MonoSingleton<UIManager>.Inst.HideLoading();
        MonoSingleton<UIManager>.Inst.inAppPackageData.BuySuccessPackage(PackageIndex);

        int productPrice = 0;

        // The dollar price is stored in cents as text, so "999" is reported as 9.99 and unparsable
        // text as 0.
        int.TryParse(MonoSingleton<IAPManager>.Inst.strPriceDollar[buyingItemIndex], out productPrice);
        MonoSingleton<AppEventManager>.Inst.SendAppEventPurchases(
            MonoSingleton<UIManager>.Inst.inAppPackageData.dicPackageSheetData[PackageIndex].Jewel//. 구매로 획득한 재화량                                                            //. int gainedJewelCount
            , productPrice / 100f //. 판매가(단위 : $)
            , isFirstPurchase
            , (IAPManager.StoreProductType)buyingItemIndex
        );

        // The effect is parented to this popup at its centre so it draws along with it.
        GameObject objEffect = GameObject.Instantiate(ObjBuyEffect) as GameObject;
        objEffect.transform.SetParent(this.transform, false);
        objEffect.transform.localPosition = Vector3.zero;
        StartCoroutine(waitBuyEffect(objEffect));
    }

    IEnumerator waitBuyEffect(GameObject objEffect)
    {
        MonoSingleton<UIManager>.Inst.DisableEventSystem();

        yield return new WaitForSeconds(1.24f);

        GameObject.Destroy(objEffect);

        // OnEventClose is virtual, so a subclass's close logic also runs after a purchase.
        OnEventClose();
        MonoSingleton<UIManager>.Inst.EnableEventSystem();

        // If the tile collection popup is current after closing, it is refreshed so it shows the
        // new rewards.
        if(PopupType.PopupTileCollection == MonoSingleton<PopupManager>.Inst.CurrentPopupType)
        {
            UIPopupTileCollection uiPopupTileCollection = MonoSingleton<PopupManager>.Inst.CurrentPopup as UIPopupTileCollection;
            uiPopupTileCollection.Refresh();
        }
    }

    public void OnPurchaseFailed(PurchaseFailureReason reason = PurchaseFailureReason.Unknown)
    {
        MonoSingleton<UIManager>.Inst.HideLoading();
    }
}
