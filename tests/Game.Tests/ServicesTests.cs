/*
 * Checks the game's links to outside services from inside a GameRun: analytics and ad log lines,
 * interstitial pacing by play count and country, launch and payment logs to the game server,
 * banner caching, the consent popup, notifications and leaderboard sign-in. Servers starts a
 * GameServer in-process and points the process-wide GAME_SERVER variable at it, restoring the old
 * value on Dispose. Each test creates Servers before its GameRun, so the run sees the address, and
 * the using declarations dispose the GameRun first. Steps.Until advances game time in small steps
 * while real time passes, so server replies can arrive.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Dorteria.GDPR;
using UnityEngine;
using Xunit;

// Small steps shared by StoreTests, ServicesTests and SystemTests.
static class Steps
{
    /// <summary>
    /// CloseAll clears the popups open after launch, so tests begin at the bare lobby.
    /// </summary>
    public static GameRun Lobby()
    {
        GameRun g = new GameRun().ToLobby();
        g.CloseAll();
        return g;
    }

    public static PopupType Top => PopupManager.Inst.CurrentPopupType;

    public static bool Loading => UIManager.Inst.modalLoading.gameObject.activeSelf;

    // Frames until done() holds; answers from the server stand-in arrive in real time.
    public static void Until(GameRun g, Func<bool> done)
    {
        // Each pass advances the game 0.05 s and sleeps 5 ms of real time, for at most 10 s of
        // real time; done is checked once more, so a success that arrives at the deadline still
        // passes.
        for (Stopwatch clock = Stopwatch.StartNew(); !done() && clock.Elapsed.TotalSeconds < 10; Thread.Sleep(5))
            g.Do("wait 0.05");
        Assert.True(done());
    }

    /// <summary>
    /// Occurrences are pieces minus one: "a;b;a" split on "a" gives "", ";b;" and "", so 2. Text
    /// without part counts 0.
    /// </summary>
    public static int Count(string text, string part) => text.Split(part).Length - 1;

    /// <summary>
    /// With a private instance field of that name and one argument, the field is set and null
    /// returned; otherwise a private method of that name is invoked with args. Only members
    /// declared on the runtime type are searched.
    /// </summary>
    public static object Private(object target, string name, params object[] args)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
        FieldInfo f = target.GetType().GetField(name, flags);
        if (f != null && args.Length == 1)
        {
            f.SetValue(target, args[0]);
            return null;
        }
        return target.GetType().GetMethod(name, flags).Invoke(target, args);
    }
}

// The server stand-in in-process, GAME_SERVER pointing at it (country null: an address nobody answers).
sealed class Servers : IDisposable
{
    public readonly GameServer Server;
    /// <summary>
    /// The field initializer runs before the constructor body, so this holds the value from before
    /// this instance changed it; restoring null removes the variable.
    /// </summary>
    readonly string saved = Environment.GetEnvironmentVariable("GAME_SERVER");

    public Servers(string country)
    {
        if (country != null)
        {
            Server = new GameServer(0, country);
            Server.Start();
        }
        Environment.SetEnvironmentVariable("GAME_SERVER", Server?.Url ?? "http://127.0.0.1:9/");
    }

    public string[] Log
    {
        // Copied under a lock on the list, so callers get a snapshot. This needs a started server,
        // and Server is null when country was null.
        get { lock (Server.Log) return Server.Log.ToArray(); }
    }

    /// <summary>
    /// The default empty part matches every line that has the start.
    /// </summary>
    public bool Got(string start, string part = "") => Log.Any(l => l.StartsWith(start) && l.Contains(part));

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("GAME_SERVER", saved);
        Server?.Dispose();
    }
}

public class ServicesTests
{
    [Fact]
    public void AnalyticsEventsCarryTheirParameters()
    {
        using GameRun g = Steps.Lobby();
        Assert.Contains("STEP=01. App Launched", g.Log);
        Assert.Contains("STEP=02. First Game Screen is Displayed", g.Log);
        // The song-unlock ad prompt is logged by the time the lobby shows.
        Assert.Contains("AppsFlyer.trackRichEvent ca_ad_rv_prompt ca_scene=Song_Unlock", g.Log);
        int before = Play.Jewels;
        g.Do("call SROptions IncreaseJewel100");
        string earned = g.Log.Split('\n').Single(l => l.Contains("FB.LogAppEvent JEWEL_EARNED 100 "));
        Assert.Contains("PLATFORM=Mobile Android", earned);
        // The trailing space keeps a number from matching as a prefix, e.g. 10 inside 100.
        // Balances before and after differ by the 100 granted.
        Assert.Contains("PLAYER_JEWEL_BALANCE_BEFORE_EVENT=" + before + " ", earned);
        Assert.Contains("PLAYER_JEWEL_BALANCE_AFTER_EVENT=" + (before + 100) + " ", earned);
        Assert.Contains("EARNED_BY=ETC", earned);
        Assert.Contains("TILE=" + PlayerDataManager.Inst.TileIndex + " ", earned);
    }

    [Fact]
    public void TheLaunchFunnelStepsGoOnceAndOnlyInTheFirstSession()
    {
        using GameRun g = Steps.Lobby();
        // Two touches log the third funnel step once.
        g.Do("call UILobby OnPressToggleTabMenu false", "call UILobby OnPressToggleTabMenu false");
        Assert.Equal(1, Steps.Count(g.Log, "STEP=03. First Time Touched"));
        // Relaunch returns the log length at the relaunch, so Substring(from) covers the second
        // session only: events still arrive there, funnel steps don't.
        int from = g.Relaunch();
        g.CloseAll();
        g.Do("call UILobby OnPressToggleTabMenu false", "call SROptions IncreaseJewel100");
        Assert.DoesNotContain("INITIAL_LAUNCH_FUNNEL", g.Log.Substring(from));
        Assert.Contains("FB.LogAppEvent JEWEL_EARNED", g.Log.Substring(from));
    }

    [Fact]
    public void AdsShowBannersRewardedVideosAndInterstitials()
    {
        using GameRun g = Steps.Lobby();
        Assert.Contains("Ads: banner shown at Bottom", g.Log);
        // The free-jewel video counts one rewarded ad.
        g.Do("call UITopMenu OnPressButtonJewelShop", "call UIPopupJewelShopDiscount OnPressShowAd", "wait 0.1");
        Assert.Equal(1, PlayerPrefsX.GetInt("PlayerTotalRewardAdCount", 0));
        Assert.Contains("ca_ad_rv_completed ca_scene=Free_Jewel", g.Log);
        g.CloseAll();
        Assert.DoesNotContain("Ads: banner removed", g.Log);
        // A first player: the third game ended brings an interstitial.
        for (int game = 1; game <= 3; game++)
        {
            Assert.DoesNotContain("Ads: interstitial shown", g.Log);
            Play.Start(g);
            Assert.Contains("Ads: banner removed", g.Log);
            g.Do("wait 3", "call UIPopupContinueGame OnPressButtonGotoLobby", "wait 1");
            g.CloseAll();
        }
        Assert.Contains("Ads: interstitial shown", g.Log);
    }

    /// <summary>
    /// True when forcing the play count to plays and running the check logs another interstitial
    /// within 0.1 s.
    /// </summary>
    static bool InterstitialAfter(GameRun g, int plays)
    {
        int shown = Steps.Count(g.Log, "Ads: interstitial shown");
        PlayerDataManager.Inst.PlayCountForInterstitialAd = plays;
        PlayerDataManager.Inst.CheckInterstitalAD();
        g.Do("wait 0.1");
        return Steps.Count(g.Log, "Ads: interstitial shown") > shown;
    }

    [Fact]
    public void InterstitialsArePacedByPlaysAndCountry_AVideoAskedBeforeItLoadsIsOutOfAds()
    {
        // (A first player's pacing, three plays an ad, is AdsShowBannersRewardedVideosAndInterstitials' part.) The first
        // launch looks the country up; from the next launch on, outside the listed countries an ad every play.
        using (var s = new Servers("DE"))
        using (GameRun g = Steps.Lobby())
        {
            // The first launch looks the country up and saves it; the relaunch then paces by it,
            // here an ad after one play.
            Steps.Until(g, () => PlayerPrefsX.GetString("CountryCode", "") == "DE");
            Assert.True(s.Got("GET /json/"));
            g.Relaunch();
            g.CloseAll();
            Assert.True(InterstitialAfter(g, 1));
        }
        using (new Servers("US"))
        using (GameRun g = Steps.Lobby())
        {
            Steps.Until(g, () => PlayerPrefsX.GetString("CountryCode", "") == "US");
            g.Relaunch();
            g.CloseAll();
            // A US player gets none after one play, one after two, none after two again and one
            // after three, and none once an ad was watched in play.
            Assert.False(InterstitialAfter(g, 1));
            Assert.True(InterstitialAfter(g, 2));
            Assert.False(InterstitialAfter(g, 2));
            Assert.True(InterstitialAfter(g, 3));
            UIManager.Inst.WatchedADInGamePlay = true;
            Assert.False(InterstitialAfter(g, 9));
            // A rewarded video asked for again before the next has loaded (no press can): the out-of-ads popup, one reward.
            // Reloads that fail after it (no network) pay and cancel nothing.
            int rewards = 0, more = 0, cancels = 0, paid = PlayerPrefsX.GetInt("PlayerTotalRewardAdCount", 0);
            AdNetworkManager.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Free_Jewel, () => rewards++, () => cancels++);
            AdNetworkManager.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Free_Jewel, () => more++);
            // The second request, made before the first video's replacement has loaded, opens the
            // out-of-ads popup instead of a video.
            Assert.Equal(PopupType.PopupOutOfAds, Steps.Top);
            Application.internetReachability = NetworkReachability.NotReachable;
            g.Do("wait 0.1");
            // Only the first request rewarded, once; the failed reload neither rewards nor
            // cancels.
            Assert.Equal((1, 0, 0, paid + 1), (rewards, more, cancels, PlayerPrefsX.GetInt("PlayerTotalRewardAdCount", 0)));
        }
    }

    [Fact]
    public void TheGameServerGetsTheLaunchAndPaymentLogs()
    {
        using var s = new Servers("DE");
        using GameRun g = Steps.Lobby();
        // The launch log carries byEvent first.
        Assert.True(s.Got("POST /log_ng/ ", "\"byEvent\":\"first\""));
        GameServerLogManager.SendInAppLog("vip_package_1", "1299", "receipt-1");
        // The payment log is sent asynchronously, so the test polls for it.
        Steps.Until(g, () => s.Got("POST /log_ng/payment"));
        Assert.True(s.Got("POST /log_ng/payment", "\"price\":\"1299\",\"order_id\":\"vip_package_1\",\"receipt\":\"receipt-1\""));
    }

    [Fact]
    public void AResumeIsLoggedOnlyAfterMoreThanThirtyMinutesAway()
    {
        using var s = new Servers("DE");
        using GameRun g = Steps.Lobby();
        g.Do("pause", "resume", "wait 0.1");
        Assert.False(s.Got("POST /log_ng/ ", "resume"));
        g.Do("pause");
        // Set while paused, so the resume measures 31 minutes away, over the thirty-minute limit.
        Steps.Private(GameRun.Find<GameServerLogManager>(), "lastSessionTime", DateTime.Now.AddMinutes(-31));
        g.Do("resume", "wait 0.1");
        Assert.True(s.Got("POST /log_ng/ ", "\"byEvent\":\"resume\""));
    }

    [Fact]
    public void TheCrossPromotionBannerIsCachedShownAndLinked()
    {
        using var s = new Servers("DE");
        using GameRun g = Steps.Lobby();
        // The banner is fetched, stored as a file in DataDir, and its image shown with a
        // 1-pixel-wide texture.
        Steps.Until(g, () => FFCrossPromotion.Inst.IsCompleted && GameRun.Find<FFCrossPromotionImage>() != null);
        Assert.True(s.Got("POST /ff_xpm/get_xpm_info", "app_key=MCP"));
        Assert.True(File.Exists(Path.Combine(g.DataDir, "xpm_banner.png")));
        Assert.Equal(1, GameRun.Find<FFCrossPromotionImage>().TargetImage.texture.width);
        g.Do("call FFCrossPromotionImage OnPressDownloadButton");
        Assert.Contains("Application.OpenURL " + s.Server.Url + "ff_xpm/link?app=MCP&c=MCP&af_adset=banner", g.Log);
        g.Do("call UILobby OnPressCrossPromotionIcon");
        Assert.Equal(PopupType.PopupCrossPromotion2, Steps.Top);
        g.Do("call UIPopupCrossPromotion2 OnPressCrossPromotion GumFly");
        Assert.Contains("Application.OpenURL https://go.onelink.me/gEBN/b091e84a", g.Log);
        // Following a promotion link closes the popup.
        Assert.Equal(PopupType.None, Steps.Top);
    }

    [Fact]
    public void TheCachedBannerIsUsedWhileThePromotionVersionStays()
    {
        using var s = new Servers("DE");
        using GameRun g = Steps.Lobby();
        Steps.Until(g, () => FFCrossPromotion.Inst.IsCompleted);
        g.Relaunch();
        g.CloseAll();
        Steps.Until(g, () => FFCrossPromotion.Inst.IsCompleted);
        Assert.Contains("[XPM] banner image completed from local file", g.Log);
        // The second launch takes the banner from the file, so the server saw one request for it.
        Assert.Single(s.Log, l => l.Contains("xpm_banner.png"));
    }

    [Fact]
    public void TheConsentPopupShowsTheServersTextAndSavesTheAgreement()
    {
        using var s = new Servers("DE");
        using GameRun g = Steps.Lobby();
        // The first lobby show asks for consent.
        var gdpr = GameRun.Find<PopupDorteriaGDPR>();
        // The consent popup waits for the server's text before it shows.
        Steps.Until(g, () => gdpr.ObjView.activeSelf);
        Assert.True(s.Got("POST /common/gdpr_info", "deviceID=local-device-0001"));
        Assert.Equal("Consent text from the GDPR server stand-in.", gdpr.TextDesc1.text);
        Assert.True(gdpr.ObjButtonOKDisabled.activeSelf);
        g.Do("set " + GameRun.Id(gdpr.ToggleAccept) + " on");
        Assert.True(gdpr.ObjButtonOKEnabled.activeSelf);
        g.Do("call PopupDorteriaGDPR OnPressOK");
        Assert.Equal(1, PlayerPrefsX.GetInt("PPAgree", 0));
        // UnityEngine.Object converts to false once destroyed, so this checks that OK removed the
        // popup.
        Assert.False(gdpr);
        g.Relaunch();
        // Once agreed, a relaunch sends no new consent request.
        Assert.Single(s.Log, l => l.StartsWith("POST /common/gdpr_info"));
        // An error page in place of the server's answer: the popup shows with its own texts.
        s.Server.Failing = "/common/gdpr_info";
        // Both saved flags are cleared so the relaunch asks again; the failing route then leaves
        // the popup its built-in texts.
        PlayerPrefsX.SetInt("PPAgree", 0);
        PlayerPrefsX.SetInt("GDPRNotice", 0);
        g.Relaunch();
        Steps.Until(g, () => GameRun.Find<PopupDorteriaGDPR>().ObjView.activeSelf);
    }

    [Fact]
    public void OutsideEuropeConsentIsMarkedDoneWithoutAPopup()
    {
        using var s = new Servers("US");
        using GameRun g = Steps.Lobby();
        var gdpr = GameRun.Find<PopupDorteriaGDPR>();
        // Consent counts as given without a request or popup.
        Steps.Until(g, () => PlayerPrefsX.GetInt("PPAgree", 0) == 1);
        Assert.False(gdpr.ObjView.activeSelf);
        Assert.False(s.Got("POST /common/gdpr_info"));
    }

    [Fact]
    public void WithTheServersUnreachableTheGameGoesOnWithoutThem()
    {
        using var s = new Servers(null);
        using GameRun g = Steps.Lobby();
        Steps.Until(g, () => FFCrossPromotion.Inst.IsCompleted);
        Assert.False(FFCrossPromotion.Inst.IsEnable);
        Assert.Null(GameRun.Find<FFCrossPromotionImage>());
        Assert.Empty(Directory.GetFiles(g.DataDir, "*.png"));
        // The failed lookup saves no country code.
        Assert.Equal("", PlayerPrefsX.GetString("CountryCode", ""));
        // A failed lookup counts as Europe, but with no consent answer nothing shows and nothing is saved.
        var gdpr = GameRun.Find<PopupDorteriaGDPR>();
        g.Do("wait 0.2");
        Assert.False(gdpr.ObjView.activeSelf);
        Assert.Equal(0, PlayerPrefsX.GetInt("PPAgree", 0));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void NotificationsAreClearedOnFocusChangesAndQuit()
    {
        using GameRun g = Steps.Lobby();
        const string cancel = "Notifications: cancel all";
        int n = Steps.Count(g.Log, cancel);
        g.Do("pause");
        // Each focus change and the quit log one cancel-all.
        Assert.Equal(n + 1, Steps.Count(g.Log, cancel));
        // The come-back reminders, 48 and 72 hours ahead, with the app's name and a reminder text.
        Assert.Matches("Notification #\\d+ in 2\\.00:00:00: Tile Music / (New tiles are waiting for you!|Your songs miss you\\. Come back and play!)\n.*Notification #\\d+ in 3\\.00:00:00: Tile Music / ", g.Log);
        g.Do("resume");
        Assert.Equal(n + 2, Steps.Count(g.Log, cancel));
        g.Do("quit");
        Assert.Equal(n + 3, Steps.Count(g.Log, cancel));
        // Four reminder lines in all by the time of the quit.
        Assert.Equal(4, Steps.Count(g.Log, "Notification #"));
    }

    [Fact]
    public void PlayGamesSignsInShowsTheBoardReportsTheScoreAndSignsOut()
    {
        using GameRun g = Steps.Lobby();
        Assert.Contains("PlayGames: signed in as Local player", g.Log);
        Assert.Equal("Local player", GPGSManager.Inst.GetUserName());
        g.Do("call UITopMenu OnPressButtonRank");
        Assert.Contains("PlayGames: leaderboard UI", g.Log);
        SongData.Inst.SetHighestScore(1, 321);
        g.Do("call GPGSManager UpdateScoreRank");
        // The score reported equals the sum SongData gives after song 1's best was set to 321.
        Assert.Equal(SongData.Inst.GetTotalScore(), GooglePlayGames.PlayGamesPlatform.Instance.Scores["YOUR_LEADERBOARD_ID"]);
        g.Do("call GPGSManager LoginOrLogout");
        Assert.Contains("PlayGames: signed out", g.Log);
        Assert.Equal("", GPGSManager.Inst.GetUserName());
    }

    [Fact]
    public void SignedOutTheRankButtonSignsInFirst()
    {
        using GameRun g = Steps.Lobby();
        g.Do("call GPGSManager LogOut");
        int boards = Steps.Count(g.Log, "leaderboard UI");
        g.Do("call UITopMenu OnPressButtonRank");
        // Pressing rank while signed out signs in and then opens the board once.
        Assert.True(GPGSManager.Inst.IsLogin);
        Assert.Equal(boards + 1, Steps.Count(g.Log, "leaderboard UI"));
        // Only the first launch signs in by itself.
        int from = g.Relaunch();
        g.CloseAll();
        Assert.DoesNotContain("PlayGames: signed in", g.Log.Substring(from));
    }
}
