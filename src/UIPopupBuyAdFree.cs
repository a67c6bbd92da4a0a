/*
 * Sells one store product, chosen by the fixed index in buyingItemIndex, from a popup. Start
 * tweens the panel in and shows the store's localized price. OnEventPressBuy starts the purchase
 * unless the network status is offline. IAPManager then calls back SuccessPurchase or
 * OnPurchaseFailed, and both hide the loading indicator shown when a purchase starts. On success
 * the ad-free state is set, a purchase event is sent, the lobby's ad-free button is hidden and the
 * popup closes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class UIPopupBuyAdFree : Popup
{
    public GameObject ObjMainPanel;
    public Text TextPrice;

    private readonly int buyingItemIndex = 34;

    // Use this for initialization
    public virtual void Start()
    {
        // 팝업 오픈 트윈
        ObjMainPanel.transform.DOScale(0.2f, 0.5f).From().SetEase(Ease.InOutBack);

        // When the store returns no product for this index, the price label keeps whatever text it
        // already had.
        var itemPrice = MonoSingleton<IAPManager>.Inst.GetProduct(buyingItemIndex);
        if (itemPrice != null)
            TextPrice.text = MonoSingleton<IAPManager>.Inst.GetPrettyLocalizedPriceString(
                itemPrice.metadata.localizedPriceString);
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void OnEventPressBuy()
    {
        SoundSFX.Play(SFXIndex.Click);

        if (MonoSingleton<IRVManager>.Inst.CurrentNetStatus == IRVManager.NetworkStatus.Offline)
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
            return;
        }

        var purchased = MonoSingleton<IAPManager>.Inst.BuyProduct(buyingItemIndex, SuccessPurchase,
            OnPurchaseFailed);
        if (purchased)
            MonoSingleton<UIManager>.Inst.ShowLoading();
    }

    private void SuccessPurchase(PurchaseEventArgs e = null)
    {
        var isFirstPuchase = false;
        // The persisted flag is read through AppEventManager's shared key, so isFirstPuchase is
        // true only for the first successful purchase that finds it unset, and false for every
        // later one.
        if (!PlayerPrefsX.GetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY))
        {
            isFirstPuchase = true;
            PlayerPrefsX.SetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY, true);
        }

        MonoSingleton<UIManager>.Inst.HideLoading();
        MonoSingleton<AdNetworkManager>.Inst.SetAdFree();

        var price = 0;
        // The price string is parsed as an integer and sent divided by 100, so "499" is reported
        // as 4.99; if parsing fails, price stays 0 and 0 is sent.
        int.TryParse(MonoSingleton<IAPManager>.Inst.strPriceDollar[buyingItemIndex], out price);
        MonoSingleton<AppEventManager>.Inst.SendAppEventPurchases(0, price / 100f, isFirstPuchase,
            (IAPManager.StoreProductType)buyingItemIndex);

        var scene = MonoSingleton<SceneControlManager>.Inst.CurrentScene as SceneLobby;
        if (scene)
            scene.uiLobby.objBuyAdFreeButton.SetActive(false);

        OnEventClose();
    }

    public void OnPurchaseFailed(PurchaseFailureReason reason = PurchaseFailureReason.Unknown)
    {
        MonoSingleton<UIManager>.Inst.HideLoading();
    }
}
