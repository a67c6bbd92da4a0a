/*
 * Sells a limited-time event pack chosen by periodEvent. Start parses the comma lists of reward
 * tile and song IDs, shows the prices and song titles, and finds the event's end time, which
 * Update counts down every frame. Buying goes through IAPManager. On success the pack is marked
 * bought, tiles and songs are unlocked with analytics events, gems are added, music lists are
 * refreshed and the purchase is reported. A buy effect then blocks input for 1.24 s before the
 * popup closes itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using CodeStage.AntiCheat.ObscuredTypes;

public class UIPopupPeriodEvent : Popup
{
    public PeriodEvent periodEvent;
    public string strRewardTileList;
    public string strRewardMusicList;
    public int RewardJewelCount;

    public Text TextPrice;
    public Text TextOrgPrice;
    public Text TextRewardJewel;
    public Text TextRemainTime;
    public GameObject ObjBuyEffect;
    public GameObject ObjMainPanel;
    public Text[] TextMusicLists;

    /// <summary>
    /// Reward IDs parsed from the string fields in Start. Entries that are not integers are
    /// skipped, so "3,x,7" gives 3 and 7.
    /// </summary>
    List<int> listRewardTile = new List<int>();
    List<int> listRewardMusic = new List<int>();

    DateTime endDateTime;

    int buyingItemIndex;

    /// <summary>
    /// Percent off, used to work back to the pre-discount price shown in TextOrgPrice.
    /// </summary>
    public float DiscountRate = 80;

    public virtual void Start()
    {
        if (false == string.IsNullOrEmpty(strRewardTileList))
        {
            string[] tileNumbers = strRewardTileList.Split(',');
            for (int i = 0; i < tileNumbers.Length; ++i)
            {
                int tileId = 0;
                if (int.TryParse(tileNumbers[i], out tileId))
                {
                    listRewardTile.Add(tileId);
                }
            }
        }

        if (false == string.IsNullOrEmpty(strRewardMusicList))
        {
            string[] songIds = strRewardMusicList.Split(',');
            for (int i = 0; i < songIds.Length; ++i)
            {
                int songId = 0;
                if (int.TryParse(songIds[i], out songId))
                {
                    listRewardMusic.Add(songId);
                }
            }
        }

        // The panel grows from scale 0.2 over 0.5 s.
        ObjMainPanel.transform.DOScale(0.2f, 0.5f).From().SetEase(Ease.InOutBack);

        if (TextRewardJewel)
        {
            // With no reward gems, the text keeps its scene value.
            if (0 < RewardJewelCount)
            {
                TextRewardJewel.text = RewardJewelCount.ToString();
            }
        }

        // Event value 1 maps to PeriodEventChristmas, value 2 to the next store product, and so
        // on.
        var product = MonoSingleton<IAPManager>.Inst.GetProduct((int)IAPManager.StoreProductType.PeriodEventChristmas + ((int)periodEvent - 1));
        if (product != null)
        {
            // Example: a localized price of 2.00 with DiscountRate 80 gives 2.00 / 0.2 = 10. It is
            // shown after the ISO currency code with no other formatting.
            float orgPrice = (float)product.metadata.localizedPrice / ((100f - DiscountRate) / 100f);

            if (TextOrgPrice != null)
            {
                TextOrgPrice.text = product.metadata.isoCurrencyCode + " " + orgPrice;
            }
            TextPrice.text = MonoSingleton<IAPManager>.Inst.GetPrettyLocalizedPriceString(product.metadata.localizedPriceString);
        }

        // TextMusicLists needs at least as many entries as there are parsed song IDs.
        for (int i = 0; i < listRewardMusic.Count; ++i)
        {
            MonoSingleton<LocalizingStringManager>.Inst.SetFont(TextMusicLists[i]);
            TextMusicLists[i].text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("SONG_TITLE_" + listRewardMusic[i]);
        }

        endDateTime = UIManager.GetPeriodEndDateTime(periodEvent);
    }

    void Update()
    {
        // Remaining seconds are clamped at 0 once the end time passes.
        int remainSeconds = Mathf.Max(0, (int)(endDateTime - System.DateTime.Now).TotalSeconds);
        TextRemainTime.text = Utils.GetTimeFormat(remainSeconds);
    }

    public void OnEventPressBuy()
    {
        SoundSFX.Play(SFXIndex.Click);

        if (IRVManager.NetworkStatus.Offline == MonoSingleton<IRVManager>.Inst.CurrentNetStatus)
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
            return;
        }

        // The product index is stored so SuccessPurchase can look up its dollar price and report
        // its product type.
        buyingItemIndex = (int)IAPManager.StoreProductType.PeriodEventChristmas + ((int)periodEvent - 1);

        // Loading shows only when the request is accepted; SuccessPurchase or OnPurchaseFailed
        // hides it.
        if (MonoSingleton<IAPManager>.Inst.BuyProduct(buyingItemIndex, SuccessPurchase, OnPurchaseFailed))
        {
            MonoSingleton<UIManager>.Inst.ShowLoading();
        }
    }

    void SuccessPurchase(PurchaseEventArgs e = null)
    {
        //. appsflyer
        bool isFirstPurchase = false;
        // Read before it is set, so only the first paid purchase on this device reports true.
        if (!PlayerPrefsX.GetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY))
        {
            isFirstPurchase = true;
            PlayerPrefsX.SetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY, true);
        }

        MonoSingleton<UIManager>.Inst.HideLoading();
        // The pack is recorded as bought before any rewards are handed out.
        PlayerDataManager.SetBuyPeriodEventPack(periodEvent);

        for (int i = 0; i < listRewardTile.Count; ++i)
        {
            int tileId = listRewardTile[i];
            // Each tile's unlock event is sent before the tile is unlocked, with stage 0 and the
            // tile's localized name.
            MonoSingleton<AppEventManager>.Inst.SendAppEventTileUnlocked(
                periodEvent.ToString()                          //. string whereTileUnlocked
                , 0//. 현재 트레인의 노말 스테이지 번호                                                //. int stageCount
                , MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("CAT_NAME_" + tileId) //. 해금시킨 타일 이름                                               //. string tileName
                , tileId //. 타일 ID                                                        //. int tileID
            );

            MonoSingleton<TileData>.Inst.SetUnlock(tileId);
        }

        for (int i = 0; i < listRewardMusic.Count; ++i)
        {
            int songId = listRewardMusic[i];

            // The shared unlocked-song counter is incremented and saved once per song.
            ++AppEventManager.m_TempBox.UnlockedSongsCount;
            PlayerPrefsX.SetInt(MonoSingleton<AppEventManager>.Inst.KEY_UNLOCKED_SONGS_COUNT, AppEventManager.m_TempBox.UnlockedSongsCount);

            // songId must be a key of dicMusic; otherwise the lookup throws KeyNotFoundException
            // before the song is unlocked.
            MonoSingleton<AppEventManager>.Inst.SendAppEventSongUnlocked(
                "Package" + periodEvent.ToString()                                               //. string whereSongUnlocked
                , 0//. 현재 트레인의 노말 스테이지 번호                                                                //. int stageCount
                , MonoSingleton<SongData>.Inst.dicMusic[songId].musicTitle//. 해금시킨 곡의 제목                                                          //. string songTitle
                , songId//. 곡의 ID                                                                        //. int songID
                , "Lobby"//. 곡이 해금된 위치                                                                //. string placeSongUnlocked
            );

            MonoSingleton<SongData>.Inst.SetLock(songId, false);
        }

        if (0 < RewardJewelCount)
        {
            MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(RewardJewelCount, AppEventManager.EarnedBy.ETC);
        }

        // Refreshes every open music list so the unlocked songs show at once, then flags the
        // liked-music list as changed.
        UIListMusic[] listMusics = GameObject.FindObjectsOfType<UIListMusic>();
        if (null != listMusics)
        {
            for (int i = 0; i < listMusics.Length; ++i)
            {
                listMusics[i].Refresh();
            }
        }
        UIListMusic.likeMusicDirtyChanged = true;

        int productPrice = 0;

        // strPriceDollar holds cents as text, so "499" is reported as 4.99. Text that does not
        // parse is reported as 0.
        int.TryParse(MonoSingleton<IAPManager>.Inst.strPriceDollar[buyingItemIndex], out productPrice);
        MonoSingleton<AppEventManager>.Inst.SendAppEventPurchases(
            RewardJewelCount//. 구매로 획득한 재화량                                                            //. int gainedJewelCount
            , productPrice / 100f //. 판매가(단위 : $)
            , isFirstPurchase
            , (IAPManager.StoreProductType)buyingItemIndex
        );

        // Only the Christmas pack hides its lobby buy button, and only when the lobby is the
        // current scene.
        if (periodEvent == PeriodEvent.Christmas)
        {
            SceneLobby sceneLobby = MonoSingleton<SceneControlManager>.Inst.CurrentScene as SceneLobby;
            if (sceneLobby)
            {
                sceneLobby.uiLobby.objBuyPeriodEventPackChristmas.SetActive(false);
            }
        }

        // Without an effect prefab, the popup closes right away and input is re-enabled.
        if (ObjBuyEffect)
        {
            GameObject objEffect = GameObject.Instantiate(ObjBuyEffect) as GameObject;
            objEffect.transform.SetParent(this.transform, false);
            objEffect.transform.localPosition = Vector3.zero;
            StartCoroutine(waitBuyEffect(objEffect));
        }
        else
        {
            OnEventClose();
            MonoSingleton<UIManager>.Inst.EnableEventSystem();
        }
    }

    IEnumerator waitBuyEffect(GameObject objEffect)
    {
        // Input stays blocked while the 1.24 s effect plays and is re-enabled after the popup
        // closes.
        MonoSingleton<UIManager>.Inst.DisableEventSystem();

        yield return new WaitForSeconds(1.24f);

        GameObject.Destroy(objEffect);

        OnEventClose();
        MonoSingleton<UIManager>.Inst.EnableEventSystem();
    }

    public void OnPurchaseFailed(PurchaseFailureReason reason = PurchaseFailureReason.Unknown)
    {
        MonoSingleton<UIManager>.Inst.HideLoading();
    }
}
