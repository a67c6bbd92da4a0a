// The popup prefabs (Resources "Popup/<PopupType>"), one per PopupType value, each with its popup class and what a
// blank placeholder can't give: list lengths, nested texts the popup hides by parent, item prices, pack contents.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Scenes;

public static class Popups
{
    // The pack (1..7) a PopupSpecialPack_N type opens, else 0.
    static int Pack(PopupType type)
    {
        int pack = type - PopupType.PopupSpecialPack_1 + 1;
        return pack >= 1 && pack <= 7 ? pack : 0;
    }

    static Type ClassOf(PopupType type)
    {
        int pack = Pack(type);
        if (pack > 0)
            return pack >= 4 && pack <= 6 ? typeof(UIPopupSpecialPackSong) : typeof(UIPopupSpecialPack);
        switch (type)
        {
            case PopupType.PopupCredit:
                return typeof(UIPopupCredits);
            case PopupType.PopupBuyVIPPackage:
                return typeof(UIPopupBuyVIP);
            case PopupType.PopupBuyPeriodEventPackChristmas:
                return typeof(UIPopupPeriodEvent);
            case PopupType.PopupShareWithFriends:
            case PopupType.PopupOutOfAds:
            case PopupType.PopupKoreaThanksGivingDayReward:
                return typeof(Popup);
        }
        return typeof(Popup).Assembly.GetType("UI" + type) ?? typeof(Popup);
    }

    public static void Build()
    {
        var made = new Dictionary<PopupType, GameObject>();
        foreach (string name in Enum.GetNames(typeof(PopupType)))
        {
            var type = (PopupType)Enum.Parse(typeof(PopupType), name);
            if (type == PopupType.None)
                continue;
            if (!made.TryGetValue(type, out GameObject prefab))
                made[type] = prefab = Make(type);
            EngineHost.RegisterPrefab("Popup/" + name, prefab);
        }
    }

    static GameObject Make(PopupType type)
    {
        int pack = Pack(type);
        GameObject p = EngineHost.CreatePrefab(pack > 0 ? "PopupSpecialPack_" + pack : type.ToString());
        Size(p.transform, 720, 1280);
        p.transform.localPosition = new Vector3(0, 640);
        var popup = (Popup)p.AddComponent(ClassOf(type));
        switch (popup)
        {
            case UIPopupGameResult r:
                r.PosStars = Slots(r.ObjIconsStar.transform, "PosStar", 3);
                r.PosCrowns = Slots(r.ObjIconsCrown.transform, "PosCrown", 3);
                r.prefabEffStar = Use(r.prefabEffStar, Effect("EffStar"));
                r.prefabEffCrown = Use(r.prefabEffCrown, Effect("EffCrown"));
                // The double-by-ad offer is hidden as the text's parent's parent.
                Place(r.textRewardDoubleJewelByAD.transform, Img(Go("ButtonDoubleJewelByAD", Go("DoubleJewelByAD", p.transform).transform), "btn_ad").transform, 0, 0);
                r.ToggleLikeSong.gameObject.AddComponent<Wire>().Method = "OnPressToggleLike";
                // The play button shows with the unlocked song's back, the unlock buttons and price with the locked one's.
                Place(r.btnRecommedSongPlay.transform, r.ObjRecommendSongBackPlay.transform, 0, 0);
                foreach (Component c in new Component[] { r.btnRecommedSongUnlock.transform, r.btnRecommedSongUnlockAd.transform, r.txtRecommendSongPrice })
                    Place(c.transform, r.ObjRecommendSongBackUnlock.transform, 0, 0);
                foreach (Component c in new Component[] { r.textRecommendSongTitle, r.textRecommendSongComposer, r.ObjRecommendSongBackPlay.transform, r.ObjRecommendSongBackUnlock.transform })
                    Place(c.transform, r.objRecommendSong.transform, 0, 0);
                break;
            case UIPopupContinueGame c:
                // The score hint is hidden as the text's parent.
                Place(c.textRemainScoreByNextTier.transform, Go("RemainScore", p.transform).transform, 0, 0);
                c.objReviveNowDesc.SetActive(false);
                c.objNewBest.SetActive(false);
                break;
            case UIPopupNewSong n:
                n.TextNewSongTitles = Texts(p.transform, "TextNewSongTitle", 5);
                break;
            case UIPopupDailyQuest q:
                // Claim buttons show once a quest is reached; the all-clear reward once all are claimed.
                Hide(q.ObjButtonsClaim);
                q.ObjsActiveByAllComplete = new[] { q.ButtonAllCompleteReward.gameObject };
                break;
            case UIPopupPeriodEvent e:
                // The Christmas pack as its prefab holds it: the songs (3, 4) and tiles (3-5) the sheets ship locked, and
                // jewels; the tiles show as their images with their names.
                e.periodEvent = PeriodEvent.Christmas;
                e.strRewardMusicList = "3,4";
                e.strRewardTileList = "3,4,5";
                e.RewardJewelCount = 500;
                e.TextMusicLists = Texts(p.transform, "TextMusic", 2);
                for (int tile = 3; tile <= 5; tile++)
                    Label(Img(Go("Tile" + tile, p.transform, tile * 150 - 600, -200), "tile_lobby_" + tile).transform, "TextTile", "CAT_NAME_" + tile);
                e.ObjBuyEffect = Use(e.ObjBuyEffect, Effect("BuyEffect"));
                break;
            case UIPopupSpecialPack s:
                s.PackageIndex = pack;
                s.ObjBuyEffect = Use(s.ObjBuyEffect, Effect("BuyEffect"));
                if (s is UIPopupSpecialPackSong song)
                    song.TextSongLists = Texts(p.transform, "TextSong", Resources.Load<InAppPackageSheet>("InAppPackageSheet").dataArray.First(d => d.Index == pack).Rewardlist.Length);
                break;
            case UIPopupJewelShop j:
                // Jewels and dollar prices of the store's products 0-2 (restoreJewelCount, strPriceDollar).
                Items(j.itemNormal, j.itemAd, 4.99f, 9.99f, 19.99f);
                Hide(j.effPurchaseJewel);
                break;
            case UIPopupJewelShopDiscount d:
                // Charged at the sale products 23-25; the list price shows products 0-2.
                Items(d.itemNormal, d.itemAd, 0.99f, 1.99f, 3.99f);
                Hide(d.effPurchaseJewel);
                break;
            case UIPopupJewelShopFree f:
                Items(new ItemJewelShop[0], f.itemAd);
                f.effPurchaseJewel.SetActive(false);
                break;
            case UIPopupTileCollection t:
                Transform content = Go("Content", p.transform).transform;
                ItemListTile item = t.BaseItemListTile;
                Place(item.transform, content, 0, 0);
                Place(t.ObjComingSoon.transform, content, 0, 0);
                int ads = Resources.Load<TileSheet>("TileSheet").dataArray.Max(d => d.Count);
                Place(item.TextJewelPrice.transform, item.ObjButtonJewel.transform, 0, 0);
                Place(item.TextAdCount.transform, item.ObjButtonAd.transform, 0, 0);
                item.ObjLockIcons = Enumerable.Range(0, ads).Select(i => Img(Go("LockIcon" + i, item.ObjLockByAD.transform, i * 30, 0), "icon_lock_ad")).ToArray();
                item.PrefabUnlockEffect = Use(item.PrefabUnlockEffect, Effect("UnlockEffect"));
                break;
        }
        return p;
    }

    static void Items(ItemJewelShop[] items, ItemJewelShop ad, params float[] prices)
    {
        int[] jewels = { 1000, 2100, 4400 };
        int[] more = { 0, 5, 10 };
        for (int i = 0; i < items.Length; i++)
        {
            items[i].jewelCount = jewels[i];
            items[i].jewelPrice = prices[i];
            items[i].morePercent = more[i];
        }
        // Free jewels by a rewarded ad, as many as the lobby's free jewels by time.
        ad.jewelCount = 5;
    }

    static void Hide(GameObject[] objects)
    {
        foreach (GameObject go in objects)
            go.SetActive(false);
    }

    static Transform[] Slots(Transform parent, string name, int count)
    {
        return Enumerable.Range(0, count).Select(i => Go(name + i, parent, i * 100 - 100, 0).transform).ToArray();
    }

    static Text[] Texts(Transform parent, string name, int count)
    {
        return Enumerable.Range(0, count).Select(i => Add<Text>(parent, name + i, 0, 200 - i * 60)).ToArray();
    }
}
