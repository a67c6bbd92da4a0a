/*
 * These tests check the jewel economy by scripting a game run. Each test drives a GameRun into the
 * lobby, sends it string commands that call UI handlers, and then checks the jewel balance, the
 * saved PlayerPrefs keys and the run log. Several tests overwrite saved timestamps with
 * invariant-culture strings and then call Relaunch. The next launch then sees elapsed minutes or a
 * new day without any real waiting. Jewel checks are offsets from the balance read at the start.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopAndRewardTests
{
    [Fact]
    public void JewelShop_UnpaidPurchaseGrantsNothing_AdGivesFive_CatBonusOncePerDay_RestorePrompt()
    {
        using (var g = new GameRun().ToLobby())
        {
            int jewels = Play.Jewels;
            g.Do("call UITopMenu OnPressButtonJewelShop");
            UIPopupJewelShopDiscount shop = GameRun.Find<UIPopupJewelShopDiscount>();
            // The store declines this unpaid purchase within the short wait. The checks that
            // follow show that the loading overlay is lifted and the balance is unchanged.
            g.Do("call UIPopupJewelShopDiscount OnPressPurchaseButton 0", "wait 0.1");
            Assert.Matches("IAP: purchase of jewel_sale\\S+ declined", g.Log);
            Assert.False(Steps.Loading);
            Assert.Equal(jewels, Play.Jewels);
            g.Do("call UIPopupJewelShopDiscount OnPressShowAd", "wait 1.2");
            Assert.Equal(jewels + 5, Play.Jewels);
            // The shop's own counter must follow the new balance, not only the saved value.
            Assert.Equal((jewels + 5).ToString(), shop.textCurJewel.text);
            // There are eleven cat presses, but the total moves only from jewels+5 to jewels+15.
            // The ten-jewel cat bonus is granted once within them, shown as +10 on the reward
            // popup, and the later presses add nothing.
            for (int i = 0; i < 11; i++)
                g.Do("call UIPopupJewelShopDiscount OnPressCat");
            Assert.Equal(jewels + 15, Play.Jewels);
            Assert.Equal("+10", GameRun.Find<UIPopupRewardJewel>().TextRecvedJewelCount.text);
            g.CloseAll();
            // The free shop's ad, the popup closed at once: the jewels are kept.
            g.Do("call PopupManager Open PopupJewelShopFree", "call UIPopupJewelShopFree OnPressShowAd", "call UIPopupJewelShopFree OnEventClose", "wait 1.2");
            // The free shop's ad is worth five, so the total reaches jewels+20 even though the
            // popup closed before the wait.
            Assert.Equal(jewels + 20, Play.Jewels);
            g.Do("call UITopMenu OnPressButtonJewelShop");
            // After reopening the shop, ten more cat presses leave the total at jewels+20, so the
            // cat bonus is not granted twice in one day.
            for (int i = 0; i < 10; i++)
                g.Do("call UIPopupJewelShopDiscount OnPressCat");
            Assert.Equal(jewels + 20, Play.Jewels);
            g.Do("call UIPopupJewelShopDiscount OnPressRestorePurchase");
            Assert.Contains("SimplePopup: Restore your earlier purchases?", g.Log);
            g.Do("call SimplePopupManager PressButton Yes");
            // On this platform the restore request fails and is only logged.
            Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = Android", g.Log);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void FreeJewelByTime_AdGivesFiveThenFiveMinuteCountdown_KeptAcrossLaunch_FreeAgainAfter()
    {
        using (var g = new GameRun().ToLobby())
        {
            int jewels = Play.Jewels;
            UIFreeJewelByTime t = GameRun.Find<UIFreeJewelByTime>();
            Assert.True(t.ObjButtonFree.activeSelf);
            // GameRun.Id turns the button object into a name that the command string can address.
            g.Do("call " + GameRun.Id(t.ObjButtonFree) + " OnPressViewAD", "wait 0.1");
            Assert.Equal(jewels + 5, Play.Jewels);
            Assert.Equal("+5", GameRun.Find<UIPopupRewardJewel>().TextRecvedJewelCount.text);
            Assert.False(t.ObjButtonFree.activeSelf);
            // The countdown starts at five minutes, so the label reads 05:00 or 04:59, depending
            // on when it was last redrawn; the pattern accepts both.
            Assert.Matches("^0[45]:[0-5][0-9]$", t.TextRemainTime.text);
            g.Relaunch();
            t = GameRun.Find<UIFreeJewelByTime>();
            // After a relaunch the countdown button is still shown, so the claim time was saved
            // rather than kept only in memory.
            Assert.True(t.ObjButtonRemainTime.activeSelf && !t.ObjButtonFree.activeSelf);
            // A claim time six minutes back is past the five-minute wait, so the next launch shows
            // the free button again.
            PlayerPrefs.SetString("LastRecvFreeJewel", DateTime.Now.AddMinutes(-6).ToString(CultureInfo.InvariantCulture));
            g.Relaunch();
            Assert.True(GameRun.Find<UIFreeJewelByTime>().ObjButtonFree.activeSelf);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void DailyBonus_ClaimThenAdClaim_RemainingCountSaved_NoThirdOffer()
    {
        using (var g = new GameRun().ToLobby())
        {
            int jewels = Play.Jewels;
            UIPopupDailyBonus b = GameRun.Find<UIPopupDailyBonus>();
            // The first offer of the day allows only a plain claim: no ad button and no way to
            // close.
            Assert.True(b.ObjButtonClaim.activeSelf && !b.ObjButtonViewAD.activeSelf && !b.ObjCloseButton.activeSelf);
            Assert.Equal("+10", b.TextRewardJewelCount.text);
            g.Do("call " + GameRun.Id(b.ObjButtonClaim) + " OnPressClaim");
            Assert.Equal(jewels + 10, Play.Jewels);
            // The count starts at 2 on a fresh day, and the plain claim leaves 1.
            Assert.Equal(1, PlayerPrefs.GetInt("RemainDailyBonus"));
            // Once the reward popup closes, the bonus popup is looked up again and now offers the
            // ad claim of 20, with one claim left.
            g.Do("call UIPopupRewardJewel OnEventClose", "wait 0.6");
            b = GameRun.Find<UIPopupDailyBonus>();
            Assert.True(b.ObjButtonViewAD.activeSelf && b.ObjCloseButton.activeSelf && !b.ObjButtonClaim.activeSelf);
            Assert.Equal(("+20", "1"), (b.TextRewardJewelCount.text, b.TextRemainADCount.text));
            g.Do("call " + GameRun.Id(b.ObjButtonViewAD) + " OnPressViewAD");
            // The ad claim adds 20 on top of the earlier 10, giving jewels+30 and a count of 0.
            // The bonus popup does not come back after this reward.
            Assert.Equal(jewels + 30, Play.Jewels);
            Assert.Equal(0, PlayerPrefs.GetInt("RemainDailyBonus"));
            g.Do("call UIPopupRewardJewel OnEventClose", "wait 0.6");
            Assert.Null(GameRun.Find<UIPopupDailyBonus>());
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void DailyBonus_NoneLeftSameDay_NewDayRestoresBoth()
    {
        using (var g = new GameRun())
        {
            // These values are written before ToLobby, so the very first launch sees today's stamp
            // with nothing left and opens no bonus popup.
            PlayerPrefs.SetString("LastDailyBonus", DateTime.Now.ToString(CultureInfo.InvariantCulture));
            PlayerPrefs.SetInt("RemainDailyBonus", 0);
            g.ToLobby();
            Assert.Null(GameRun.Find<UIPopupDailyBonus>());
            // A stamp from yesterday counts as a new day, so the next launch resets the count to 2
            // and offers the claim again.
            PlayerPrefs.SetString("LastDailyBonus", DateTime.Now.AddDays(-1).ToString(CultureInfo.InvariantCulture));
            g.Relaunch();
            Assert.True(GameRun.Find<UIPopupDailyBonus>().ObjButtonClaim.activeSelf);
            Assert.Equal(2, PlayerPrefs.GetInt("RemainDailyBonus"));
        }
    }

    [Fact]
    public void DailyDates_SavedUnderOneCulture_ReadUnderAnother()
    {
        // The caller's culture is restored in the finally block, so later tests in the same
        // process do not run under German.
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            using (var g = new GameRun())
            {
                // de-DE and en-US order day and month differently. The stamps saved here are read
                // back under en-US after the relaunch.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                g.ToLobby();
                // This claims the daily bonus, the timed free jewels and, below, the cat bonus,
                // all while the culture is German.
                g.Do("call UIPopupDailyBonus OnPressClaim", "call UIFreeJewelByTime OnPressViewAD", "wait 0.1");
                g.CloseAll();
                g.Do("call UITopMenu OnPressButtonJewelShop");
                for (int i = 0; i < 11; i++)
                    g.Do("call UIPopupJewelShopDiscount OnPressCat");
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                g.Relaunch();
                // A value of 1 shows that the bonus stamp was read as today. A misread date
                // counted as a new day would have reset it to 2.
                Assert.Equal(1, PlayerPrefs.GetInt("RemainDailyBonus"));
                Assert.True(GameRun.Find<UIFreeJewelByTime>().ObjButtonRemainTime.activeSelf);
                g.CloseAll();
                int jewels = Play.Jewels;
                g.Do("call UITopMenu OnPressButtonJewelShop", "call PopupManager Open PopupJewelShop");
                // The cat buttons of both shop popups are pressed. An unchanged balance shows that
                // the German-written cat stamp was still recognised as today's.
                for (int i = 0; i < 11; i++)
                    g.Do("call UIPopupJewelShop OnPressCat", "call UIPopupJewelShopDiscount OnPressCat");
                Assert.Equal(jewels, Play.Jewels);
                Assert.Empty(EngineHost.Errors);
            }
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void DailyQuests_ProgressFromPlayAndShare_BannerAlarm_ClaimEach_AllClearDoubleByAd()
    {
        using (var g = new GameRun())
        {
            // Today's quests are seeded: index 1 at progress 2, index 2 at progress 1, and index 6
            // with no progress.
            Play.Quests("{\"index\":1,\"progress\":2},{\"index\":2,\"progress\":1},{\"index\":6}");
            g.ToLobby();
            g.CloseAll();
            Assert.False(QuestManager.Inst.objDailyQuestClearAlarm.activeSelf);
            // One played game that ends in a miss raises the first two quests to 3 / 3 and 2 / 2.
            // That meets both goals, so the clear alarm lights.
            Play.Start(g);
            Play.Miss(g);
            g.Do("call UIPopupContinueGame OnPressButtonGotoLobby", "wait 1");
            Assert.Equal("2 / 2", GameRun.Find<BannerQuestProgress>().TextProgress.text);
            Assert.True(QuestManager.Inst.objDailyQuestClearAlarm.activeSelf);
            g.Do("call UIPopupGameResult OnPressButtonGoToLobby", "wait 0.1");
            UIPopupDailyQuest q = GameRun.Find<UIPopupDailyQuest>();
            Assert.Equal(new[] { "3 / 3", "2 / 2", "0 / 1" }, q.TextMissionProgress.Select(t => t.text));
            Assert.True(q.ObjButtonsClaim[0].activeSelf && q.ObjButtonsClaim[1].activeSelf && q.ObjShareButton.activeSelf);
            // Sharing and confirming logs a native share and moves the third quest from 0 to 1.
            g.Do("call " + GameRun.Id(q.ObjShareButton) + " OnPressButtonShare");
            g.Do("call " + GameRun.Id(PopupManager.Inst.CurrentPopup) + " OnEventOK");
            Assert.Contains("NativeShare", g.Log);
            Assert.Equal(1, QuestManager.Inst.TodayQuestData.questDatas[2].progress);
            g.Do("call " + GameRun.Id(PopupManager.Inst.CurrentPopup) + " OnEventClose");
            int jewels = Play.Jewels;
            // Claiming the three quest rewards one by one adds twenty jewels in all.
            for (int i = 0; i < 3; i++)
                g.Do("call " + GameRun.Id(q.ObjButtonsClaim[i]) + " OnPressRecvRewardQuest " + i, "call UIPopupRewardJewel OnEventClose", "wait 0.6");
            Assert.Equal(jewels + 20, Play.Jewels);
            Assert.True(q.ObjInfoCompleted.All(o => o.activeSelf));
            // The all-complete reward through an ad adds 40 more, for jewels+60. It also closes
            // the popup, clears the alarm and saves the all-complete flag.
            g.Do("call " + GameRun.Id(q.ButtonAllCompleteReward) + " OnPressRecvRewardAllCompleteByAD");
            Assert.Equal(jewels + 60, Play.Jewels);
            Assert.Null(GameRun.Find<UIPopupDailyQuest>());
            Assert.False(QuestManager.Inst.objDailyQuestClearAlarm.activeSelf);
            Assert.Contains("\"isAllCompleteRecvReward\":true", PlayerPrefs.GetString("DailyQuestProgress"));
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void DailyQuests_SameDayResumeKeepsProgress_NewDayOnResumeDealsNewQuestsAndClosesPopup()
    {
        using (var g = new GameRun())
        {
            // The first quest is seeded at progress 1, so one game brings it to 2, still below its
            // goal.
            Play.Quests("{\"index\":1,\"progress\":1},{\"index\":3},{\"index\":6}");
            g.ToLobby();
            g.CloseAll();
            Play.Start(g);
            Play.Miss(g);
            g.Do("call UIPopupContinueGame OnPressButtonGotoLobby", "wait 1");
            // Progress below the goal is kept at the next launch the same day.
            g.Relaunch();
            Assert.Equal(2, QuestManager.Inst.TodayQuestData.questDatas[0].progress);
            g.CloseAll();
            // A pause and resume on the same day keeps both the progress and the open popup.
            g.Do("call UITopMenu OnPressButtonDailyQuest", "pause", "resume");
            Assert.Equal(2, QuestManager.Inst.TodayQuestData.questDatas[0].progress);
            Assert.NotNull(GameRun.Find<UIPopupDailyQuest>());
            // After a quest date from yesterday, the next resume deals fresh quests at zero
            // progress with sheet types 1, 2 and 3. It also closes the open popup and saves
            // today's date.
            PlayerPrefs.SetString("LastDailyQuestDate", DateTime.Now.AddDays(-1).ToString(CultureInfo.InvariantCulture));
            g.Do("pause", "resume", "wait 0.1");
            Assert.Null(GameRun.Find<UIPopupDailyQuest>());
            var quests = QuestManager.Inst.TodayQuestData.questDatas;
            Assert.All(quests, d => Assert.Equal(0, d.progress));
            Assert.Equal(new[] { 1, 2, 3 }, quests.Select(d => QuestManager.Inst.GetQuestSheetCustomData(d.index).Type));
            Assert.Equal(DateTime.Now.Date, Convert.ToDateTime(PlayerPrefs.GetString("LastDailyQuestDate"), CultureInfo.InvariantCulture).Date);
        }
    }
}
