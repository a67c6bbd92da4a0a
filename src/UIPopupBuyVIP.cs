/*
 * Sells the VIP package product through a popup that shows its localized store price in Start.
 * OnEventPressBuy starts the purchase, or opens only the offline popup when the network status is
 * offline. IAPManager then invokes SuccessPurchase or OnPurchaseFailed, and both hide the loading
 * indicator shown when the purchase started. A successful purchase records the first-pay flag,
 * marks the player VIP, adds 1000 jewels, refreshes music lists, sends the purchase event, hides
 * the lobby's VIP button and closes the popup.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class UIPopupBuyVIP : Popup
{
    public GameObject ObjMainPanel;
    public Text TextPrice;

    private readonly int buyingItemIndex = (int)IAPManager.StoreProductType.VIPPackage;

    // Use this for initialization
    public virtual void Start()
    {
        // 팝업 오픈 트윈
        ObjMainPanel.transform.DOScale(0.2f, 0.5f).From().SetEase(Ease.InOutBack);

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
        if (!PlayerPrefsX.GetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY))
        {
            isFirstPuchase = true;
            PlayerPrefsX.SetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY, true);
        }

        MonoSingleton<UIManager>.Inst.HideLoading();
        MonoSingleton<PlayerDataManager>.Inst.SetVIP();
        MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(1000, AppEventManager.EarnedBy.ETC);
        // Every UIListMusic currently in the scene is refreshed right away, and the static
        // likeMusicDirtyChanged flag is also raised for code that checks it later.
        var listMusics = FindObjectsOfType<UIListMusic>();
        if (listMusics != null)
            for (var i = 0; i < listMusics.Length; i++)
                listMusics[i].Refresh();
        UIListMusic.likeMusicDirtyChanged = true;

        var price = 0;
        // The integer price string is divided by 100 for the event, so "1999" is sent as 19.99,
        // and a failed parse sends 0.
        int.TryParse(MonoSingleton<IAPManager>.Inst.strPriceDollar[buyingItemIndex], out price);
        MonoSingleton<AppEventManager>.Inst.SendAppEventPurchases(0, price / 100f, isFirstPuchase,
            (IAPManager.StoreProductType)buyingItemIndex);

        var scene = MonoSingleton<SceneControlManager>.Inst.CurrentScene as SceneLobby;
        if (scene)
            scene.uiLobby.objBuyVIPPackageButton.SetActive(false);

        OnEventClose();
    }

    public void OnPurchaseFailed(PurchaseFailureReason reason = PurchaseFailureReason.Unknown)
    {
        MonoSingleton<UIManager>.Inst.HideLoading();
    }
}
