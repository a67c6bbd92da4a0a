/*
 * These tests cover lobby-level systems: the top menu, localisation chosen by the language passed
 * to Relaunch, the seasonal event decided by the clock, the song-file test tool scene, the
 * SROptions debug options, and back-key handling in the lobby and in a game. Each test works
 * through GameRun commands and checks the log, PlayerPrefs and live scene objects.
 */
using System;
using System.Globalization;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SystemTests
{
    [Fact]
    public void TheTopMenuTogglesSoundOpensCreditsSharesAndShowsJewels()
    {
        using GameRun g = Steps.Lobby();
        UITopMenu menu = GameRun.Find<UITopMenu>();
        // A new user starts with 0 jewels, and the label shows 100 once the debug grant has been
        // drawn.
        Assert.Equal("0", menu.jewelUpdate.GetComponent<Text>().text);
        g.Do("call SROptions IncreaseJewel100", "wait 0.1");
        Assert.Equal("100", menu.jewelUpdate.GetComponent<Text>().text);
        Assert.False(menu.objVIPMail.activeSelf);

        g.Do("set " + GameRun.Id(menu.toggleSound) + " off");
        Assert.False(PlayerPrefsX.GetBool("SoundEffect", true));
        // Click sounds are counted before and after opening the credits. An equal count shows that
        // no click effect plays while sound is off.
        int clicks = Steps.Count(g.Log, "SFX mcpt_common_click");
        g.Do("call UITopMenu OnPressButtonCredits");
        Assert.Equal(PopupType.PopupCredit, Steps.Top);
        Assert.Equal(clicks, Steps.Count(g.Log, "SFX mcpt_common_click"));
        g.CloseAll();

        g.Do("call UITopMenu OnPressButtonShareWithFriends");
        Assert.Equal(PopupType.PopupShareWithFriends, Steps.Top);
        g.Do("call Popup OnEventOK");
        Assert.Contains("NativeShare.ShareText [Share with] https://go.onelink.me/YOUR_ONELINK_ID Come and play the tiles with me!", g.Log);

        g.Do("call UITopMenu OnPressVIPMail");
        Assert.Contains("Application.OpenURL mailto:support@mail.example?subject=Support%20request&body=Please tell us what happened:", g.Log);

        // Sound off stays off at the next launch.
        g.Relaunch();
        // The relaunch reads the saved off setting into both the player data and the sound
        // manager.
        Assert.False(PlayerDataManager.Inst.IsOnSoundEffect);
        Assert.True(SoundManager.Instance.offTheSFX);
    }

    [Fact]
    public void TextsFontsAndImagesFollowTheSystemLanguage()
    {
        // The lobby's own texts and title logo; the step-open text is filled by code and gets its font by LocalizingFont.
        string[] Tabs() => GameRun.Find<UILobby>().ToggleTabMenu.Select(t => t.GetComponentInChildren<Text>().text).ToArray();
        // Exactly one song item may show the step-open badge; Single throws otherwise.
        Text StepOpen() => UnityEngine.Object.FindObjectsOfType<ItemListMusic>().Single(i => i.LockStepOpenBadge.activeSelf).textStepOpenDesc;
        Sprite Logo() => GameRun.Find<LocalizingImageSelector>().GetComponent<Image>().sprite;
        using GameRun g = Steps.Lobby();
        Assert.Equal(new[] { "Music", "Like" }, Tabs());
        Assert.Equal("'Morning Walk' opens at 2 stars", StepOpen().text);
        Assert.NotSame(LocalizingStringManager.Inst.FontJapanese, StepOpen().font);
        Assert.Equal("logo", Logo().name);

        g.Relaunch("Japanese");
        Assert.Equal(new[] { "音楽", "お気に入り" }, Tabs());
        Assert.Equal("'朝の散歩' 星2個で解放", StepOpen().text);
        Assert.Same(LocalizingStringManager.Inst.FontJapanese, StepOpen().font);
        Assert.Equal("SpriteJapanese", Logo().name);
    }

    // The game's clock decides; the window is Dec 11-30 (local time), the event shows in it and nothing of it outside.
    [Fact]
    public void TheChristmasEventShowsOnlyInItsWindow()
    {
        using GameRun g = new GameRun().ToLobby();
        // This must be read before CloseAll removes the event popup that opens on arrival.
        bool offered = UnityEngine.Object.FindObjectsOfType<UIPopupPeriodEvent>().Length == 1;
        g.CloseAll();
        bool christmas = UIManager.GetCurrentPeriodEvent() == PeriodEvent.Christmas;
        DateTime now = DateTime.Now;
        // The game's event decision is compared with the window computed from local DateTime.Now.
        Assert.Equal(now.Month == 12 && now.Day >= 11 && now.Day <= 30, christmas);
        Assert.Equal(christmas, offered);
        Assert.Equal(christmas, GameRun.Find<UILobby>().objBuyPeriodEventPackChristmas.activeSelf);
        // Line endings are normalised, and the trailing newline pins the plain signal name, which
        // is otherwise a prefix of the event variant.
        Assert.Contains(christmas ? "SFX mcpt_lobby_signal_xmas" : "SFX mcpt_lobby_signal\n", g.Log.Replace("\r", ""));

        UILobby lobby = GameRun.Find<UILobby>();
        // Inactive children are included because, outside the event, this object is inactive.
        Assert.Equal(christmas, lobby.GetComponentInChildren<UIActivateByPeriodEvent>(true).gameObject.activeSelf);
        Assert.Equal(christmas ? "bg_lobby_xmas" : "bg_lobby", lobby.GetComponentInChildren<UIReplaceSpriteByPeriodEvent>().GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void TheTestToolParsesTheTypedSongFile()
    {
        using GameRun g = new GameRun("TestTool");
        SongParser parser = GameRun.Find<SongParser>();
        g.Do("wait 0.1");
        // The first message appears with no file chosen. A valid path then yields 120 BPM and
        // per-tier scores, and a missing path brings the first message back.
        Assert.Equal("파일이 없어요.", parser.feedback.text);
        g.Do("set " + GameRun.Id(parser.inputField) + " Songs/song1");
        Assert.Equal("굿!", parser.feedback.text);
        Assert.Equal(120, parser.bpm);
        Assert.NotEmpty(parser.listScoreByEachTier);
        g.Do("set " + GameRun.Id(parser.inputField) + " Songs/missing");
        Assert.Equal("파일이 없어요.", parser.feedback.text);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void EachDebugOptionDoesWhatItSays()
    {
        using GameRun g = Steps.Lobby();
        // The option name is used exactly as the debug menu defines it.
        g.Do("call SROptions ShowRewardedVide", "wait 0.1");
        Assert.Contains("onCompleteReward", g.Log);
        g.Do("call SROptions ShowInterstitial");
        Assert.Contains("Ads: interstitial shown", g.Log);
        int jewels = Play.Jewels;
        g.Do("call SROptions IncreaseJewel100");
        Assert.Equal(jewels + 100, Play.Jewels);
        g.Do("call SROptions ResetDailyQuest");
        // Resetting the quests stores yesterday's date, so the next check deals new quests.
        Assert.Equal(DateTime.Now.Date.AddDays(-1), Convert.ToDateTime(ObscuredPrefs.GetString("LastDailyQuestDate"), CultureInfo.InvariantCulture).Date);
        g.Do("call SROptions ClearQuest");
        foreach (QuestData q in QuestManager.Inst.TodayQuestData.questDatas)
        {
            QuestSheetCustomData sheet = QuestManager.Inst.GetQuestSheetCustomData(q.index);
            // Clearing sets each quest's progress to its sheet Param1, capped at 3, except share
            // quests, which stay at 0.
            Assert.Equal(sheet.questClearType == QuestClearType.SHARE_WITH_FRIENDS ? 0 : Math.Min(3, sheet.Param1), q.progress);
        }
        g.CloseAll();
        g.Do("call SROptions OpenDailyBonusAndReset");
        Assert.Equal(PopupType.PopupDailyBonus, Steps.Top);
        Assert.Equal(2, PlayerDataManager.Inst.GetDailyBonusRemainCount());
        g.CloseAll();
        for (int i = 1; i <= 7; i++)
        {
            g.Do("call SROptions PopupPackage_" + i);
            var pack = (UIPopupSpecialPack)PopupManager.Inst.CurrentPopup;
            // Packages 4 to 6 open the song variant of the special pack popup; the rest open the
            // base popup.
            Assert.Equal((i, i >= 4 && i <= 6), (pack.PackageIndex, pack is UIPopupSpecialPackSong));
            g.CloseAll();
        }
        g.Do("call SROptions TestUnlockTileIndex5");
        Assert.True(TileData.Inst.OwnedTile(5));
        g.Do("call SROptions TestVIPMail");
        Assert.Contains("Application.OpenURL mailto:support@mail.example", g.Log);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void TheBackKeyClosesTheTopPopupThenAsksToQuit()
    {
        using GameRun g = new GameRun().ToLobby();
        Popup top = PopupManager.Inst.CurrentPopup;
        Assert.NotNull(top);
        g.Do("key Escape");
        // A destroyed Unity object compares false, so this shows that the back key closed the
        // popup opened on arrival.
        Assert.False(top);
        g.CloseAll();
        // With nothing open, the back key asks to quit, and confirming ends the game.
        g.Do("key Escape");
        Assert.Equal(PopupType.PopupQuitGame, Steps.Top);
        g.Do("call Popup OnEventOK");
        Assert.True(GamePlayer.Ended);
    }

    [Fact]
    public void InAGameTheBackKeyClosesPopupsAndTheContinuePopupGoesToTheLobby()
    {
        using GameRun g = Steps.Lobby();
        Play.Start(g);
        g.Do("wait 0.5");
        Assert.Equal(PopupType.PopupTutorial, Steps.Top);
        g.Do("key Escape");
        Assert.Equal(PopupType.None, Steps.Top);
        // A second press with no popup open does not leave the game scene.
        g.Do("key Escape", "wait 0.1");
        Assert.Equal(PopupType.None, Steps.Top);
        Assert.Equal(SceneType.Game, SceneControlManager.Inst.CurrentSceneType);
        // After three idle seconds the continue popup appears. The back key then returns to the
        // lobby with a single result popup and a failed end state.
        g.Do("wait 3");
        Assert.Equal(PopupType.PopupContinueGame, Steps.Top);
        g.Do("key Escape", "wait 0.5");
        Assert.Equal(SceneType.Lobby, SceneControlManager.Inst.CurrentSceneType);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<UIPopupGameResult>());
        Assert.Contains("END_STATE=Failed", g.Log);
    }
}
