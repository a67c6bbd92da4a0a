/*
 * These tests check in-app purchase flows. By default the store declines every purchase.
 * UnityPurchasing.AnswerPaidForTests makes it answer paid instead, and Deliver bypasses the store
 * entirely by invoking an offer popup's private SuccessPurchase. Locked and TileFree read song and
 * tile unlock state from the data singletons, so grants can be checked directly. Servers records
 * outgoing requests, so the test can confirm that a payment log was never posted.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class StoreTests
{
    /// <summary>
    /// True while the song under this key is still locked in SongData.
    /// </summary>
    static bool Locked(int song) => SongData.Inst.dicMusic[song].IsLocked;

    /// <summary>
    /// A tile counts as granted once its lock type becomes Free.
    /// </summary>
    static bool TileFree(int tile) => TileData.Inst.dicTileSheetData[tile].LockType == TileData.TileLockType.Free;

    // Each pass and pack goes to the store, which answers unpaid.
    [Fact]
    public void PackagesAndPassesAreAnsweredUnpaid()
    {
        using GameRun g = Steps.Lobby();
        int jewels = Play.Jewels;
        // Each row opens one offer and presses its buy button.
        string[][] presses =
        {
            new[] { "call UILobby OnPressButtonBuyVIPPackage", "call UIPopupBuyVIP OnEventPressBuy" },
            new[] { "call UILobby OnPressButtonBuyAdFree", "call UIPopupBuyAdFree OnEventPressBuy" },
            new[] { "call UILobby OnPressButtonPeriodEventChristmas", "call UIPopupPeriodEvent OnEventPressBuy" },
            new[] { "call SROptions PopupPackage_1", "call UIPopupSpecialPack OnEventPressBuy" },
        };
        foreach (string[] press in presses)
        {
            g.Do(press);
            // After the decline, the offer popup stays on top and the loading overlay is gone.
            Assert.NotEqual(PopupType.None, Steps.Top);
            Assert.False(Steps.Loading);
            g.CloseAll();
        }
        // Each product id must appear in its own decline line in the log.
        foreach (string product in new[] { "vip_package_1", "ad_free_1", "christmas_pack", "animalpackage_sale2_1" })
            Assert.Contains("IAP: purchase of " + product + " declined", g.Log);
        Assert.False(PlayerDataManager.Inst.VIP || AdNetworkManager.Inst.AdFree || PlayerDataManager.AlreadyBuyPeriodEventPack(PeriodEvent.Christmas));
        // Tile 3 must not be free and song 3 must still be locked.
        Assert.False(TileFree(3) || !Locked(3));
        Assert.Equal(jewels, Play.Jewels);
    }

    // Paid, but the receipt does not verify: nothing granted, no payment log, the overlay shown while waiting goes away.
    [Fact]
    public void AnUnverifiedPurchaseGrantsNothingAndLiftsTheOverlay()
    {
        using var s = new Servers("DE");
        using GameRun g = Steps.Lobby();
        int jewels = Play.Jewels;
        g.Do("call UILobby OnPressButtonBuyVIPPackage");
        var vip = (UIPopupBuyVIP)PopupManager.Inst.CurrentPopup;
        // With a paid answer, the purchase reaches receipt checking, which rejects it.
        UnityPurchasing.AnswerPaidForTests = true;
        vip.OnEventPressBuy();
        // The overlay goes up as soon as buy is pressed and is lifted within 0.1 s once the
        // receipt fails.
        Assert.True(Steps.Loading);
        g.Do("wait 0.1");
        Assert.False(Steps.Loading);
        Assert.Contains("Invalid receipt, not unlocking content", g.Log);
        Assert.False(PlayerDataManager.Inst.VIP || ObscuredPrefs.GetBool("VIP"));
        Assert.Equal(jewels, Play.Jewels);
        Assert.Equal(PopupType.PopupBuyVIPPackage, Steps.Top);
        Assert.False(PlayerPrefsX.GetBool("DidPlayerEverPay"));
        // The extra wait gives any payment post time to be sent before the test checks that none
        // was.
        g.Do("wait 0.5");
        Assert.False(s.Got("POST /log_ng/payment"));
    }

    [Fact]
    public void OfflineTheStoreAndAdsAreNotAskedAndTheOfflineNoticeShows()
    {
        using GameRun g = Steps.Lobby();
        // Reachability is cut after the lobby has loaded. Every press below must then bring up the
        // offline notice instead of the store, the shop or an ad.
        Application.internetReachability = NetworkReachability.NotReachable;
        string[][] presses =
        {
            new[] { "call UILobby OnPressButtonBuyVIPPackage", "call UIPopupBuyVIP OnEventPressBuy" },
            new[] { "call UILobby OnPressButtonBuyAdFree", "call UIPopupBuyAdFree OnEventPressBuy" },
            new[] { "call UILobby OnPressButtonPeriodEventChristmas", "call UIPopupPeriodEvent OnEventPressBuy" },
            new[] { "call SROptions PopupPackage_2", "call UIPopupSpecialPack OnEventPressBuy" },
            new[] { "call UITopMenu OnPressButtonJewelShop" },
            new[] { "call ItemListMusic#4 OnPressButtonUnlockAd" },
        };
        foreach (string[] press in presses)
        {
            g.Do(press);
            Assert.Equal(PopupType.PopupNetworkOffline, Steps.Top);
            Assert.False(Steps.Loading);
            g.CloseAll();
        }
        // Neither a purchase nor an ad was attempted, and song 4 stays locked after its
        // unlock-by-ad press.
        Assert.DoesNotContain("IAP: purchase of", g.Log);
        Assert.DoesNotContain("Ads: rewarded video shown", g.Log);
        Assert.True(Locked(4));
        Assert.Empty(EngineHost.Errors);
    }

    /// <summary>
    /// Deliver opens an offer and then calls the popup's private SuccessPurchase with a null
    /// argument. This grants the contents as if the store had confirmed payment.
    /// </summary>
    static void Deliver(GameRun g, string open)
    {
        g.Do(open);
        Steps.Private(PopupManager.Inst.CurrentPopup, "SuccessPurchase", new object[] { null });
    }

    [Fact]
    public void ThePassesDeliveryGrantsWhatItNames()
    {
        using GameRun g = Steps.Lobby();
        UILobby lobby = GameRun.Find<UILobby>();
        int jewels = Play.Jewels;
        // The VIP pass unlocks songs 3 and 4 but not song 2, adds 1000 jewels, hides its button,
        // and logs the first payment with its price.
        Deliver(g, "call UILobby OnPressButtonBuyVIPPackage");
        Assert.True(PlayerDataManager.Inst.VIP && ObscuredPrefs.GetBool("VIP"));
        Assert.False(Locked(3) || Locked(4));
        Assert.True(Locked(2));
        Assert.Equal(jewels + 1000, Play.Jewels);
        Assert.False(lobby.objBuyVIPPackageButton.activeSelf);
        Assert.True(PlayerPrefsX.GetBool("DidPlayerEverPay"));
        Assert.Contains("PURCHASES 12.99 ", g.Log);
        Assert.Contains("IS_FIRST_TIME_PURCHASE=YES", g.Log);

        // This second delivery is logged as not the first purchase, removes the banner, and
        // suppresses interstitials.
        Deliver(g, "call UILobby OnPressButtonBuyAdFree");
        Assert.True(AdNetworkManager.Inst.AdFree && ObscuredPrefs.GetBool("AdFree"));
        Assert.Contains("Ads: banner removed", g.Log);
        Assert.False(lobby.objBuyAdFreeButton.activeSelf);
        Assert.Contains("IS_FIRST_TIME_PURCHASE=NO", g.Log);
        AdNetworkManager.Inst.ShowInterstitial();
        Assert.DoesNotContain("Ads: interstitial shown", g.Log);

        Deliver(g, "call UILobby OnPressButtonPeriodEventChristmas");
        Assert.True(PlayerDataManager.AlreadyBuyPeriodEventPack(PeriodEvent.Christmas));
        Assert.False(lobby.objBuyPeriodEventPackChristmas.activeSelf);
        // After the wait no popup is left open and an event system still exists.
        g.Do("wait 1.5");
        Assert.Equal(PopupType.None, Steps.Top);
        Assert.True(UnityEngine.EventSystems.EventSystem.current);

        // Next launch: no pass buttons, no pack offer, no banner.
        int from = g.Relaunch();
        g.CloseAll();
        lobby = GameRun.Find<UILobby>();
        Assert.Equal((false, false, false), (lobby.objBuyVIPPackageButton.activeSelf, lobby.objBuyAdFreeButton.activeSelf, lobby.objBuyPeriodEventPackChristmas.activeSelf));
        Assert.DoesNotContain("Ads: banner shown", g.Log.Substring(from));
        Assert.True(PlayerDataManager.Inst.VIP);
    }

    [Fact]
    public void ThePackageDeliveryGrantsTilesSongsAndJewels()
    {
        // The Christmas pack grants what its popup lists, to a new user.
        using (GameRun c = Steps.Lobby())
        {
            int before = Play.Jewels;
            c.Do("call UILobby OnPressButtonPeriodEventChristmas", "wait 0.1");
            var pack = (UIPopupPeriodEvent)PopupManager.Inst.CurrentPopup;
            // The popup lists two songs, three tiles and 500 jewels. Delivery must unlock songs 3
            // and 4 and tiles 3 to 5, and add exactly 500.
            Assert.Equal(new[] { "Star Parade", "Little Waltz" }, pack.TextMusicLists.Select(t => t.text));
            Assert.Equal(new[] { "Hamster", "Panda", "Bunny" }, pack.GetComponentsInChildren<Text>().Where(t => t.name == "TextTile").Select(t => t.text));
            Assert.Equal("500", pack.TextRewardJewel.text);
            Assert.True(Locked(3) && Locked(4) && !TileFree(3) && !TileFree(4) && !TileFree(5));
            Steps.Private(pack, "SuccessPurchase", new object[] { null });
            Assert.False(Locked(3) || Locked(4) || !TileFree(3) || !TileFree(4) || !TileFree(5));
            Assert.Equal(before + 500, Play.Jewels);
        }
        using GameRun g = Steps.Lobby();
        InAppPackageData packages = UIManager.Inst.inAppPackageData;
        int jewels = Play.Jewels;
        // Package 3 frees tiles 3 to 5 and adds 100. Package 4 unlocks songs 3 and 4. Package 7
        // adds 500, bringing the total to jewels+600.
        packages.BuySuccessPackage(3);
        Assert.True(TileFree(3) && TileFree(4) && TileFree(5));
        Assert.Equal(jewels + 100, Play.Jewels);
        packages.BuySuccessPackage(4);
        Assert.False(Locked(3) || Locked(4));
        Assert.Equal(2, PlayerPrefsX.GetInt("UnlockedSongsCount", 0));
        // The wait lets the song list redraw, so the third item's lock badge reflects the unlock.
        g.Do("wait 0.1");
        Assert.False(Play.Songs()[2].LockBadge.activeSelf);
        packages.BuySuccessPackage(7);
        Assert.Equal(jewels + 600, Play.Jewels);
        // Each package kind records its own purchase flag.
        Assert.True(ObscuredPrefs.GetBool("BuyPackageTile") && ObscuredPrefs.GetBool("BuyPackageMusic") && ObscuredPrefs.GetBool("BuyPackageJewel"));
        // Bought once, an offer of that kind never opens again.
        Assert.False(packages.OnEventUnlockMusic(null) || packages.OnEventUnlockMusic(null));
        Assert.Equal(PopupType.None, Steps.Top);
    }
}
