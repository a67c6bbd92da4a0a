/*
 * Drives whole games through GameRun's scripted commands and checks what they leave behind: the
 * parsed song data, tier-ups with their BPM and jewel rewards, the bonus round, endless loops, the
 * continue popup's revive prices, and the result popup with the PlayerPrefs lists it saves. The
 * Play helpers look GameManager, the result popup and the tile rows up again on every access
 * rather than holding them, so each read reflects the objects present at that moment. Each test
 * opens its GameRun in a using block. Tests that write PlayerPrefs either do so before ToLobby or
 * call Relaunch afterward, so the run starts from those values. Most tests end by asserting that
 * EngineHost.Errors is empty.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The player's moves that several tests share: starting a song from the lobby, tapping through it as a player does,
// failing; and today's quests as a saved game holds them.
static class Play
{
    /// <summary>
    /// Found anew on each read; Tap treats a null result as "no game yet" and waits instead of
    /// tapping.
    /// </summary>
    public static GameManager Gm => GameRun.Find<GameManager>();
    /// <summary>
    /// Null until a result popup exists, which lets tests poll it as the end-of-game condition.
    /// </summary>
    public static UIPopupGameResult Result => GameRun.Find<UIPopupGameResult>();
    public static int Jewels => PlayerDataManager.Inst.JewelCount;

    /// <summary>
    /// Children of the first menu list in lobby order; the tests read index 0 as song 1 and index 1
    /// as song 2.
    /// </summary>
    public static ItemListMusic[] Songs() => GameRun.Find<UILobby>().ObjListMenus[0].GetComponentsInChildren<ItemListMusic>();

    public static TileRow[] Rows() => Gm.tileRowContainer.GetComponentsInChildren<TileRow>();

    /// <summary>
    /// The one-second wait comes before PressStart searches the rows, whose First call throws if no
    /// start button is active yet.
    /// </summary>
    public static void Start(GameRun g, int song = 1, bool endless = false)
    {
        g.Do("call ItemListMusic#" + song + " OnPressButtonPlay", "wait 1");
        PressStart(g, endless);
    }

    // The start (or resume) button of the row showing it.
    public static void PressStart(GameRun g, bool endless = false)
    {
        // The row is found by its normal start button even for endless mode, and the endless
        // button is taken from that same row.
        TileRow row = Rows().First(r => r.buttonStartNormal.activeSelf);
        g.Do(endless ? "call " + GameRun.Id(row.buttonStartEndless) + " OnPressButtonGameStartEndlessMode"
            : "call " + GameRun.Id(row.buttonStartNormal) + " OnPressButtonGameStart");
    }

    // Each frame presses the target tiles of the row due next (in the bonus round every gem tile) once they have scrolled
    // into the lower part of the screen, until done holds.
    public static void Tap(GameRun g, Func<bool> done)
    {
        // The 9000 bound on iterations turns a game that never reaches done into a failed
        // assertion instead of an endless loop.
        for (int i = 0; !done(); i++)
        {
            Assert.True(i < 9000, "tapping never got there");
            GameManager gm = Gm;
            // Outside the bonus round only the row whose currentRow equals clearRow counts; in the
            // bonus round every row's target tiles count. A y below 700 limits taps to tiles
            // already low on screen, and a missing or stopped game gives an empty list.
            List<Tile> tiles = gm == null || !gm.isPlaying ? new List<Tile>() : Rows()
                .Where(r => (gm.isBonusPlaying || r.currentRow == gm.clearRow) && r.transform.position.y < 700).SelectMany(r => r.tiles).Where(t => t.isTargetTile).ToList();
            // Time advances only when there is nothing to press, so a frame either taps or waits.
            if (tiles.Count == 0)
                g.Do("wait 0.01");
            foreach (Tile t in tiles)
                g.Do("down " + GameRun.Id(t));
        }
    }

    // A tap beside the target in the row due next; the continue popup opens 2 s later.
    public static void Miss(GameRun g)
    {
        // Needs the due row to hold both a target and a non-target tile; First throws otherwise,
        // and the non-target tile is the one pressed.
        TileRow row = Rows().First(r => r.currentRow == Gm.clearRow && r.tiles.Any(t => t.isTargetTile));
        g.Do("down " + GameRun.Id(row.tiles.First(t => !t.isTargetTile)), "wait 2.1");
    }

    /// <summary>
    /// list holds the JSON objects placed inside the questDatas array, e.g. "{\"index\":1}" yields
    /// {"questDatas":[{"index":1}]}; stamping the date with now marks them as today's.
    /// </summary>
    public static void Quests(string list)
    {
        // The invariant culture keeps the stored date format independent of the machine's locale.
        PlayerPrefs.SetString("LastDailyQuestDate", DateTime.Now.ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.SetString("DailyQuestProgress", "{\"questDatas\":[" + list + "]}");
    }
}

public class PlayTests
{
    /// <summary>
    /// Checks song 1's parsed data, then plays it to row 8 to see how an early release of a long
    /// tile splits the two score counters.
    /// </summary>
    [Fact]
    public void SongParser_ReadsBpmTiersAndTileKinds_NoLaneRepeats_LoopsWrap_LongTileLetGoEarly()
    {
        using (var g = new GameRun().ToLobby())
        {
            g.Do("call ItemListMusic#1 OnPressButtonPlay", "wait 1");
            SongParser p = SongParser.Inst;
            // These values match the BPMs seen in play: normal play starts at 120 and gains 10 per
            // tier (130, 140, 150), and endless starts at 150.
            Assert.Equal((120, 10, 150, 10), (p.bpm, p.bpmIncrementPerLoop, p.rushBPM, p.rushBPMIncrementPerLoop));
            Assert.Equal(21.25, p.durationOfSong);
            // The asserted values fit four rows per unit: 85 rows / 4 = 21.25 s, tier point 6 × 4
            // = row 24, and 12 × 4 = 48, which recurs at row 85 + 48 in the second loop.
            Assert.Equal(new[] { 6.0, 12, 19 }, p.listUpgradePointOfTier);
            // Index 2, 105, is the score the result popup shows after a normal play of song 1 that
            // reaches tier 2.
            Assert.Equal(new[] { 32, 64, 105, 137, 210, 315 }, p.listScoreByEachTier);
            Assert.Equal(1, p.GetChords(0).Single().SizeOfTile);
            Assert.Equal(2, p.GetChords(8).Single().SizeOfTile);
            Assert.Equal(4, p.GetChords(12).Single().SizeOfTile);
            // A row without a chord returns null, which the lane loop below skips.
            Assert.Null(p.GetChords(13));
            List<Chord> twin = p.GetChords(16);
            Assert.Equal(2, Math.Abs(twin[0].Row - twin[1].Row));
            Assert.Equal(2, twin.Sum(c => c.Notes.Count));
            // Row 85 is row 0 of the next loop, and the same list instance is returned for both.
            Assert.Same(p.GetChords(0), p.GetChords(85));
            Assert.True(p.GetUpgradePointOfTier(24) && p.GetUpgradePointOfTier(85 + 48) && !p.GetUpgradePointOfTier(25));
            // prev is left unchanged on chordless rows, so each row is compared with the last row
            // that had chords; consecutive chord rows must share no lane.
            List<int> prev = new List<int>();
            for (int order = 0; order < 85; order++)
            {
                List<int> lanes = p.GetChords(order)?.Select(c => c.Row).ToList();
                if (lanes == null)
                    continue;
                Assert.Empty(lanes.Intersect(prev));
                prev = lanes;
            }
            // The long tile of row 8 let go at once: the score shown gets its first step only, the tier count all of it.
            Play.PressStart(g);
            // Tap checks done before each frame, so it stops once row 8 is due, without pressing
            // its long tile.
            Play.Tap(g, () => Play.Gm.clearRow == 8);
            (int shown, int full) = (Play.Gm.curScore, Play.Gm.orgScore);
            Tile hold = Play.Rows().Single(r => r.currentRow == 8).tiles.Single(t => t.isTargetTile);
            // Down and up in the same step releases the long tile at once: curScore and the shown
            // text rise by 1, while orgScore, which tiers count, rises by 3.
            g.Do("down " + GameRun.Id(hold), "up " + GameRun.Id(hold), "wait 0.5");
            Assert.Equal((shown + 1, full + 3), (Play.Gm.curScore, Play.Gm.orgScore));
            Assert.Equal((shown + 1).ToString(), Play.Gm.textScore.text);
            Assert.Empty(EngineHost.Errors);
        }
    }

    /// <summary>
    /// A full normal play of song 1 through all three tiers, the bonus round and the result, then
    /// the saved lists and lobby badges.
    /// </summary>
    [Fact]
    public void NormalPlay_TiersRaiseBpmAndGiveJewels_BonusGemTiles_ResultSaved_LobbyShowsStarsAndStepOpen()
    {
        using (var g = new GameRun().ToLobby())
        {
            int before = Play.Jewels;
            g.Do("call ItemListMusic#1 OnPressButtonPlay", "wait 1");
            // Row -1 is the start row; a song never cleared offers no endless start.
            Assert.False(Play.Rows().Single(r => r.currentRow == -1).buttonStartEndless.activeSelf);
            Play.PressStart(g);
            UnityEngine.UI.Image bg = Play.Gm.ImgBG;
            // savedJewel is a running total: +3, then +4 (7), then +5 (12). curBPM steps by 10 at
            // each tier.
            foreach ((int tier, float bpm, int jewels) in new[] { (0, 130f, 3), (1, 140f, 7), (2, 150f, 12) })
            {
                Play.Tap(g, () => Play.Gm.tier == tier);
                Assert.Equal((bpm, jewels), (Play.Gm.curBPM, Play.Gm.savedJewel));
                Assert.True(Play.Gm.ObjTierStar[tier].activeSelf);
            }
            Play.Tap(g, () => Play.Result != null);
            // After the tier-ups' background fades, the background was white again.
            Assert.Equal(Color.white, bg.color);
            // The gem count comes from the game's last logged bonus count, which the result then
            // adds to the 12 tier jewels, e.g. 19 gems gives "+31".
            int gems = LastBonusCount(g.Log);
            Assert.InRange(gems, 18, 21);
            g.Do("wait 1.5");
            UIPopupGameResult r = Play.Result;
            Assert.Equal(("1. Morning Walk", "105", "+" + (12 + gems)), (r.textMusicName.text, r.textScore.text, r.textRewardJewel.text));
            Assert.True(r.iconNewBest.activeSelf);
            Assert.Equal(before + 12 + gems, Play.Jewels);
            // One comma-separated entry per song: tier 2 and score 105 for song 1, -1 for songs
            // without a tier.
            Assert.Equal("2,-1,-1,-1", PlayerPrefs.GetString("ListTier"));
            Assert.Equal("105,0,0,0", PlayerPrefs.GetString("ListHighestScore"));
            Assert.Equal("1,0,0,0", PlayerPrefs.GetString("ListPlayCount"));
            Assert.NotNull(GameRun.Find<SceneLobby>());
            ItemListMusic[] songs = Play.Songs();
            // Tier 2 shows three lit stars, one for each of tiers 0, 1 and 2.
            Assert.Equal(3, songs[0].iconTier.GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith("IconStarOn")));
            Assert.False(songs[1].LockStepOpenBadge.activeSelf);
            Assert.Empty(EngineHost.Errors);
        }
    }

    /// <summary>
    /// A song already at tier 2 gets a shorter bonus round of 8 to 11 gems, against 18 to 21 for
    /// song 1 on its first clear.
    /// </summary>
    [Fact]
    public void Bonus_EightGemTilesOnceSongHasThreeStars_PauseIgnoredInBonus()
    {
        using (var g = new GameRun().ToLobby())
        {
            // Song 3 (unlocked): its tier-ups come under 3 s apart, the last just before the bonus round.
            PlayerPrefs.SetString("ListTier", "-1,-1,2,-1");
            // Relaunch makes the new run start from these saved tier and lock lists.
            PlayerPrefs.SetString("ListLock", "0,1,0,1");
            g.Relaunch();
            Play.Start(g, 3);
            Play.Tap(g, () => Play.Gm.isBonusPlaying);
            // A pause and resume during the bonus round leaves play running.
            g.Do("pause", "resume");
            Assert.True(Play.Gm.isPlaying);
            Play.Tap(g, () => Play.Result != null);
            int gems = LastBonusCount(g.Log);
            Assert.InRange(gems, 8, 11);
            g.Do("wait 1");
            Assert.Equal("+" + (12 + gems), Play.Result.textRewardJewel.text);
            Assert.Empty(EngineHost.Errors);
        }
    }

    /// <summary>
    /// Last throws if no line matches. int.Parse takes the text after the final '=' and accepts its
    /// leading space and a trailing '\r'.
    /// </summary>
    static int LastBonusCount(string log)
    {
        string line = log.Split('\n').Last(l => l.Contains("bonusTileCOunt = "));
        return int.Parse(line.Substring(line.LastIndexOf('=') + 1));
    }

    /// <summary>
    /// Endless mode on song 1 from rush BPM through a loop to the crown tier, then a missed row to
    /// test the single continue popup and the single result, with quest progress saved.
    /// </summary>
    [Fact]
    public void Endless_RushBpm_SongLoopsAfterBonus_CrownTierCountsForCrownQuest_MissedRowFailsOnce()
    {
        using (var g = new GameRun())
        {
            PlayerPrefs.SetInt("FirstPlay", 0);
            // Written before ToLobby so the run loads these three quests as today's.
            Play.Quests("{\"index\":1},{\"index\":3},{\"index\":5}");
            g.ToLobby();
            Play.Start(g, 1, endless: true);
            Assert.Equal(150f, Play.Gm.curBPM);
            Play.Tap(g, () => Play.Gm.tier == 0);
            Assert.Equal(160f, Play.Gm.curBPM);
            // Past the 85 song rows with no result popup: endless mode starts the song over, and
            // loop counts 1.
            Play.Tap(g, () => Play.Gm.clearRow > 90);
            Assert.Null(Play.Result);
            Assert.Equal(1, SongParser.Inst.loop);
            Play.Tap(g, () => Play.Gm.tier == 3);
            // 150 rush BPM + 4 tier steps (tiers 0 to 3) × 10 = 190.
            Assert.Equal(190f, Play.Gm.curBPM);
            Assert.True(Play.Gm.ObjTierCrown[0].activeSelf);
            // Eight rows on, no more taps: the row due next scrolls past, one continue popup, one result when it ends.
            int row = Play.Gm.clearRow;
            // Tapping stops here; the due row then scrolls past untapped.
            Play.Tap(g, () => Play.Gm.clearRow >= row + 8);
            g.Do("wait 3");
            Assert.Single(UnityEngine.Object.FindObjectsOfType<UIPopupContinueGame>());
            // The continue popup's countdown runs out into the result, and only one GAME_ENDED
            // line shows that the game ended once.
            g.Do("wait 8.2");
            Assert.Single(UnityEngine.Object.FindObjectsOfType<UIPopupGameResult>());
            Assert.Single(g.Log.Split('\n'), l => l.Contains("GAME_ENDED"));
            Assert.True(Play.Result.ObjIconsCrown.activeSelf);
            List<QuestData> quests = QuestManager.Inst.TodayQuestData.questDatas;
            // Each of the three quests advanced by exactly one from this game.
            Assert.Equal(new[] { 1, 1, 1 }, quests.Select(q => q.progress));
            Assert.Equal("3,-1,-1,-1", PlayerPrefs.GetString("ListTier"));
            Assert.True(Play.Songs()[0].CrownBadge.activeSelf);
            Assert.Empty(EngineHost.Errors);
        }
    }

    /// <summary>
    /// Repeats endless games of song 3 until a bonus round of five rows or fewer, then checks that
    /// play goes on for eight rows after the loop.
    /// </summary>
    [Fact]
    public void Endless_ShortBonusRound_LeavesNoRowToClearASongRowAfterTheLoop()
    {
        using (var g = new GameRun().ToLobby())
        {
            PlayerPrefs.SetInt("FirstPlay", 0);
            PlayerPrefs.SetString("ListTier", "-1,-1,2,-1");
            PlayerPrefs.SetString("ListLock", "0,1,0,1");
            g.Relaunch();
            // Games of song 3 until a bonus round of five rows or fewer (8 gems, one tile in four), whose last rows are
            // still in play when the song loops.
            for (int rows = 6, i = 0; rows > 5; i++)
            {
                Assert.True(i < 100, "no short bonus round");
                int from = g.Log.Length;
                Play.Start(g, 3, endless: true);
                Play.Tap(g, () => Play.Gm.isBonusPlaying);
                Play.Tap(g, () => !Play.Gm.isBonusPlaying);
                rows = g.Log.Substring(from).Split('\n').Count(l => l.Contains("bonusTileCOunt"));
                int row = Play.Gm.clearRow;
                // Stops early if play ends, so the next assertion can report a game that stopped
                // instead of timing out in Tap.
                Play.Tap(g, () => Play.Gm.clearRow >= row + 8 || !Play.Gm.isPlaying);
                Assert.True(Play.Gm.isPlaying);
                // Play is then left to fail: the continue popup appears without taps, and going to
                // the lobby plus CloseAll clear the way for the next attempt.
                g.Do("wait 3", "call UIPopupContinueGame OnPressButtonGotoLobby", "wait 1.5");
                g.CloseAll();
            }
            Assert.Empty(EngineHost.Errors);
        }
    }

    /// <summary>
    /// A first miss offers only the free revive; using it makes the resume row restart play.
    /// </summary>
    [Fact]
    public void WrongTap_ContinuePopupOffersOneFreeRevive_ResumeRowRestartsPlay()
    {
        using (var g = new GameRun().ToLobby())
        {
            Play.Start(g);
            Play.Tap(g, () => Play.Gm.clearRow >= 4);
            Play.Miss(g);
            Assert.False(Play.Gm.isPlaying);
            UIPopupContinueGame c = GameRun.Find<UIPopupContinueGame>();
            Assert.True(c.objReviveForFree.activeSelf);
            Assert.False(c.objReviveForJewel.activeSelf || c.objReviveForAdButton.activeSelf);
            // The free revive costs nothing and counts as retry 1, and the popup closes.
            g.Do("call " + GameRun.Id(c.objReviveForFree) + " OnPressOneTimeFree");
            Assert.Contains("COST_TYPE=Free COST_IN_JEWELS=0", g.Log);
            Assert.Null(GameRun.Find<UIPopupContinueGame>());
            Assert.Equal(1, Play.Gm.retryCount);
            // Play resumes only after the resume row's start button is pressed.
            Play.PressStart(g);
            Assert.True(Play.Gm.isPlaying);
            int row = Play.Gm.clearRow;
            Play.Tap(g, () => Play.Gm.clearRow >= row + 8);
            Assert.Empty(EngineHost.Errors);
        }
    }

    /// <summary>
    /// Revive prices double each time, 10, 20 and 40, whichever kind of revive came before; the 8 s
    /// countdown ends in the result.
    /// </summary>
    [Fact]
    public void Continue_PriceDoubles_ExactJewelsRevive_ShortOpensShopAndHoldsCountdown_AdRevive_CountdownEndsInResult()
    {
        using (var g = new GameRun())
        {
            // Exactly the first jewel price, so the jewel revive leaves 0.
            PlayerPrefs.SetInt("JewelCount", 10);
            g.ToLobby();
            Play.Start(g);
            // The first failure comes from an untapped row, and it spends the free revive.
            g.Do("wait 3"); // no tap: the first row scrolls past
            UIPopupContinueGame c = GameRun.Find<UIPopupContinueGame>();
            Assert.NotNull(c);
            g.Do("call UIPopupContinueGame OnPressOneTimeFree");
            Play.PressStart(g);
            Play.Tap(g, () => Play.Gm.clearRow >= 6);
            Play.Miss(g);
            c = GameRun.Find<UIPopupContinueGame>();
            Assert.False(c.objReviveForFree.activeSelf);
            Assert.Equal("x10", c.textPriceOfRevive.text);
            g.Do("call " + GameRun.Id(c.objReviveForJewel) + " OnPressButtonReviveForJewel");
            Assert.Equal(0, Play.Jewels);
            Play.PressStart(g);
            Play.Tap(g, () => Play.Gm.clearRow >= 10);
            Play.Miss(g);
            c = GameRun.Find<UIPopupContinueGame>();
            Assert.Equal("x20", c.textPriceOfRevive.text);
            // With 0 jewels the x20 revive opens the jewel shop; after 9 s the continue popup is
            // still there, so its countdown waits on the shop.
            g.Do("call " + GameRun.Id(c.objReviveForJewel) + " OnPressButtonReviveForJewel", "wait 9");
            Assert.Equal(0, Play.Jewels);
            Assert.NotNull(GameRun.Find<UIPopupJewelShopDiscount>());
            Assert.NotNull(GameRun.Find<UIPopupContinueGame>());
            // retryCount 3 counts the free, jewel and ad revives.
            g.Do("call UIPopupJewelShopDiscount OnEventClose", "call " + GameRun.Id(c.objReviveForAdButton) + " OnPressButtonReviveForAD", "wait 0.1");
            Assert.Equal(3, Play.Gm.retryCount);
            Assert.True(UIManager.Inst.WatchedADInGamePlay);
            Play.PressStart(g);
            Play.Tap(g, () => Play.Gm.clearRow >= 14);
            Play.Miss(g);
            Assert.Equal("x40", GameRun.Find<UIPopupContinueGame>().textPriceOfRevive.text);
            // With nothing pressed the countdown closes the popup into a result and the lobby.
            g.Do("wait 8.2");
            Assert.Null(GameRun.Find<UIPopupContinueGame>());
            Assert.NotNull(Play.Result);
            Assert.NotNull(GameRun.Find<SceneLobby>());
            Assert.Empty(EngineHost.Errors);
        }
    }

    /// <summary>
    /// A failed game at tier 0 pays +3 and saves its score; the ad doubles the reward, the like is
    /// saved, and buying the recommended song starts it.
    /// </summary>
    [Fact]
    public void Result_SavesBestAndJewels_DoubleByAd_Like_RecommendedSongUnlocksAndPlays()
    {
        using (var g = new GameRun())
        {
            PlayerPrefs.SetInt("JewelCount", 100);
            g.ToLobby();
            int jewels = Play.Jewels;
            Play.Start(g);
            Play.Tap(g, () => Play.Gm.tier == 0);
            int score = Play.Gm.curScore;
            Play.Miss(g);
            g.Do("call UIPopupContinueGame OnPressButtonGotoLobby", "wait 1");
            UIPopupGameResult r = Play.Result;
            Assert.Equal(("+3", score.ToString()), (r.textRewardJewel.text, r.textScore.text));
            Assert.Equal(jewels + 3, Play.Jewels);
            Assert.Equal(score + ",0,0,0", PlayerPrefs.GetString("ListHighestScore"));
            // The first of today's quests gains one from this game.
            Assert.Equal(1, QuestManager.Inst.TodayQuestData.questDatas[0].progress);
            g.Do("call " + GameRun.Id(r.textRewardDoubleJewelByAD) + " OnPressDoubleJewelByAD", "wait 1");
            Assert.Equal(jewels + 6, Play.Jewels);
            Assert.Equal("+6", r.textRewardJewel.text);
            // The double-by-ad button's parent is hidden once it has been used.
            Assert.False(r.textRewardDoubleJewelByAD.transform.parent.gameObject.activeInHierarchy);
            g.Do("set " + GameRun.Id(r.ToggleLikeSong) + " on");
            Assert.Equal("1,0,0,0", PlayerPrefs.GetString("ListLike"));
            Assert.Equal("Star Parade", r.textRecommendSongTitle.text);
            Assert.Equal("30", r.txtRecommendSongPrice.text);
            g.Do("call " + GameRun.Id(r.btnRecommedSongUnlock) + " OnPressButtonRecommendSongUnlockJewel", "wait 1");
            // The 30-jewel price comes off the balance that already holds the doubled reward.
            Assert.Equal(jewels + 6 - 30, Play.Jewels);
            Assert.Equal("0,1,0,1", PlayerPrefs.GetString("ListLock"));
            Assert.Equal(3, SongParser.Inst.curMusic.index);
            Assert.NotNull(Play.Gm);
            Assert.Empty(EngineHost.Errors);
        }
    }

    /// <summary>
    /// Four games of song 1: three retries that fail at once score below the first, so the best
    /// score and tier stay, and the rate prompt first appears after the fourth.
    /// </summary>
    [Fact]
    public void Result_WorseRunKeepsBestAndTier_RetryReplays_RatePromptOnFourthGame()
    {
        using (var g = new GameRun().ToLobby())
        {
            Play.Start(g);
            Play.Tap(g, () => Play.Gm.tier == 0);
            int best = Play.Gm.curScore;
            Play.Miss(g);
            g.Do("call UIPopupContinueGame OnPressButtonGotoLobby", "wait 1");
            // Each retry misses right after the start, so it scores less than the first game's
            // tier-0 score.
            for (int game = 2; game <= 4; game++)
            {
                Assert.DoesNotContain("RateMyApp dialog", g.Log);
                g.Do("call UIPopupGameResult OnPressButtonRetry", "wait 1");
                Assert.Equal(1, SongParser.Inst.curMusic.index);
                Play.PressStart(g);
                Play.Miss(g);
                g.Do("call UIPopupContinueGame OnPressButtonGotoLobby", "wait 1");
            }
            UIPopupGameResult r = Play.Result;
            Assert.False(r.iconNewBest.activeSelf);
            Assert.EndsWith(" " + best, r.textBestScore.text);
            Assert.Equal(best + ",0,0,0", PlayerPrefs.GetString("ListHighestScore"));
            // Tier 0 from the first game is kept although later games reached no tier.
            Assert.Equal("0,-1,-1,-1", PlayerPrefs.GetString("ListTier"));
            Assert.Contains("RateMyApp dialog", g.Log);
            Assert.Equal(4, PlayerPrefs.GetInt("PlayCount"));
        }
    }

    /// <summary>
    /// The tutorial shows on the first start only; an app pause mid-game leaves a resume button on
    /// the due row; a pause between the song's end and the bonus round doesn't stop play.
    /// </summary>
    [Fact]
    public void Tutorial_ShownOnceOnFirstGame_CancelGoesToLobby_AppPauseMidGameShowsResume_AtSongEndPlayGoesOn()
    {
        using (var g = new GameRun().ToLobby())
        {
            g.Do("call ItemListMusic#1 OnPressButtonPlay", "wait 1");
            Assert.NotNull(GameRun.Find<UIPopupTutorial>());
            // The tutorial closes by itself within 5 s and records that it was shown.
            g.Do("wait 5");
            Assert.Null(GameRun.Find<UIPopupTutorial>());
            Assert.Equal(1, PlayerPrefs.GetInt("IsTutorialShown"));
            g.Do("call " + GameRun.Id(Play.Gm.objButtonStartCancel) + " OnPressButtonStartCancel", "wait 1");
            Assert.NotNull(GameRun.Find<SceneLobby>());
            Play.Start(g);
            Assert.Null(GameRun.Find<UIPopupTutorial>());
            Play.Tap(g, () => Play.Gm.clearRow >= 8);
            int row = Play.Gm.clearRow;
            g.Do("pause");
            Assert.False(Play.Gm.isPlaying);
            g.Do("resume", "wait 1");
            // The resume button sits on the row that was due at the pause, and it offers no
            // endless start.
            TileRow resume = Play.Rows().Single(r => r.buttonStartNormal.activeSelf);
            Assert.Equal(row, resume.currentRow);
            Assert.False(resume.buttonStartEndless.activeSelf);
            Play.PressStart(g);
            Assert.True(Play.Gm.isPlaying);
            Play.Tap(g, () => Play.Gm.clearRow >= 16);
            // A pause once the song's 85 rows are cleared, before the bonus round: play goes on to the result.
            Play.Tap(g, () => Play.Gm.clearRow == 85);
            Assert.False(Play.Gm.isBonusPlaying);
            g.Do("pause", "resume");
            Play.Tap(g, () => Play.Result != null);
            Assert.Empty(EngineHost.Errors);
        }
    }
}
