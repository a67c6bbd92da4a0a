/*
 * End-to-end xUnit checks of the lobby. Each test opens a fresh GameRun, which has its own data
 * folder and a captured log, and drives it with player command lines such as wait, call and set.
 * It then asserts on the scene objects it finds, on PlayerPrefs keys and on the log. Tests that
 * seed PlayerPrefs do so before ToLobby, so that the launch reads the seeded values, and Relaunch
 * checks that saved state outlives a restart on the same data. Most tests end by requiring
 * EngineHost.Errors to be empty, so any engine error logged during the run fails them.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LobbyTests
{
    [Fact]
    public void Launch_LoadsConfigSavesFirstDateSignsIn_LobbyAfterThreeSeconds()
    {
        using (var g = new GameRun())
        {
            // At 2.9 seconds the first-load scene must still be up and the lobby absent; 0.2
            // seconds later, at 3.1 in all, the lobby must be there, so the switch falls between
            // those two times.
            g.Do("wait 2.9");
            Assert.NotNull(GameRun.Find<SceneFirstLoad>());
            Assert.Null(GameRun.Find<SceneLobby>());
            Assert.Equal("1.0.0", GlobalSetting.ConfigData.AppVersion);
            // WDate must lie within 60 of now on Utils.ConvertToTimestamp's scale, which shows the
            // first-launch date was written during this run.
            Assert.InRange(PlayerPrefs.GetInt("WDate"), Utils.ConvertToTimestamp(DateTime.UtcNow) - 60, Utils.ConvertToTimestamp(DateTime.UtcNow));
            g.Do("wait 0.2");
            Assert.NotNull(GameRun.Find<SceneLobby>());
            Assert.Equal(SceneType.Lobby, SceneControlManager.Inst.CurrentSceneType);
            Assert.Equal(1, PlayerPrefs.GetInt("FirstGoogleLogin"));
            // Local.Log writes logName + ": " + message, so this matches the Play Games platform's
            // "signed in as" line and proves that sign-in ran at launch.
            Assert.Contains("PlayGames: signed in", g.Log);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void LobbyEntry_FirstShowNewSongAndBonus_BackFromGameNone_NextLaunchDailyQuest()
    {
        using (var g = new GameRun().ToLobby())
        {
            // On a first launch the new-song popup lists "Star Parade" first and the daily bonus
            // shows, but no daily quest does.
            Assert.Equal("Star Parade", GameRun.Find<UIPopupNewSong>().TextNewSongTitles[0].text);
            Assert.NotNull(GameRun.Find<UIPopupDailyBonus>());
            Assert.Null(GameRun.Find<UIPopupDailyQuest>());
            Assert.Equal("1.0.0", PlayerPrefs.GetString("PrevAppVersion"));
            Assert.Contains("Ads: banner shown", g.Log);
            g.CloseAll();
            // Starting the first song and cancelling at once is a round trip through the game and
            // back to the lobby; the lobby popups must not open again after it.
            g.Do("call ItemListMusic OnPressButtonPlay", "wait 1", "call GameManager OnPressButtonStartCancel", "wait 1");
            Assert.NotNull(GameRun.Find<SceneLobby>());
            Assert.Null(GameRun.Find<UIPopupDailyBonus>());
            Assert.Null(GameRun.Find<UIPopupNewSong>());
            // The period-event popup must be present exactly when UIManager reports Christmas, so
            // this check holds on any date.
            Assert.Equal(UIManager.GetCurrentPeriodEvent() == PeriodEvent.Christmas, GameRun.Find<UIPopupPeriodEvent>() != null);
            // After a relaunch on the same data the new-song popup stays away, while the daily
            // quest and the daily bonus both show.
            g.Relaunch();
            Assert.Null(GameRun.Find<UIPopupNewSong>());
            Assert.NotNull(GameRun.Find<UIPopupDailyQuest>());
            Assert.NotNull(GameRun.Find<UIPopupDailyBonus>());
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void SongList_ItemsInOrderWithLocksPricesBadgesStepOpen_TabsSwitchLists()
    {
        using (var g = new GameRun().ToLobby())
        {
            ItemListMusic[] s = Play.Songs();
            // Rows follow song order and each Index is 1-based, so s[2] is song 3.
            Assert.Equal(new[] { 1, 2, 3, 4 }, s.Select(i => i.Index));
            Assert.Equal(new[] { "Morning Walk", "Rainy Window", "Star Parade", "Little Waltz" }, s.Select(i => i.musicTitle.text));
            Assert.Equal("Tile Band", s[0].musicComposer.text);
            Assert.False(s[0].LockBadge.activeSelf || s[0].LockStepOpenBadge.activeSelf);
            // iconTier holds three transforms named IconStarOff..., counted among all of its
            // descendants, so song 1 starts with no stars earned.
            Assert.Equal(3, s[0].iconTier.GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith("IconStarOff")));
            Assert.True(s[1].LockStepOpenBadge.activeSelf);
            Assert.Equal("'Morning Walk' opens at 2 stars", s[1].textStepOpenDesc.text);
            // Song 3 is locked behind jewels and marked new, while song 4 is locked behind an ad
            // and marked hot.
            Assert.True(s[2].LockBadge.activeSelf && s[2].BtnUnlockJewel.activeSelf && s[2].NewBadge.activeSelf && !s[2].BtnUnlockAd.activeSelf);
            Assert.Equal("30", s[2].textPrice.text);
            Assert.True(s[3].BtnUnlockAd.activeSelf && s[3].HotBadge.activeSelf && !s[3].BtnUnlockJewel.activeSelf);
            UILobby lobby = GameRun.Find<UILobby>();
            // Switching on tab toggle 1 must hide list 0 and show list 1; list 1 has no song rows
            // while nothing is liked.
            g.Do("set " + GameRun.Id(lobby.ToggleTabMenu[1]) + " on");
            Assert.False(lobby.ObjListMenus[0].activeSelf);
            Assert.True(lobby.ObjListMenus[1].activeSelf);
            Assert.Empty(lobby.ObjListMenus[1].GetComponentsInChildren<ItemListMusic>());
            g.Do("set " + GameRun.Id(lobby.ToggleTabMenu[0]) + " on");
            Assert.True(lobby.ObjListMenus[0].activeSelf);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void Like_SavedAndShownInLikeTab_UnlikeThereRemovesRow()
    {
        using (var g = new GameRun().ToLobby())
        {
            UILobby lobby = GameRun.Find<UILobby>();
            g.Do("set " + GameRun.Id(Play.Songs()[1].ToggleLike) + " on");
            // ListLike holds one flag per song in list order, so the second flag set marks song 2
            // as liked.
            Assert.Equal("0,1,0,0", PlayerPrefs.GetString("ListLike"));
            // The short wait gives the like list time to fill before its single row is read.
            g.Do("set " + GameRun.Id(lobby.ToggleTabMenu[1]) + " on", "wait 0.1");
            ItemListMusic liked = lobby.ObjListMenus[1].GetComponentsInChildren<ItemListMusic>().Single();
            Assert.Equal(2, liked.Index);
            // Unliking from inside the like tab must remove the row and clear the saved flag
            // again.
            g.Do("set " + GameRun.Id(liked.ToggleLike) + " off", "wait 0.1");
            Assert.Empty(lobby.ObjListMenus[1].GetComponentsInChildren<ItemListMusic>());
            Assert.Equal("0,0,0,0", PlayerPrefs.GetString("ListLike"));
            g.Relaunch();
            Assert.False(Play.Songs()[1].ToggleLike.isOn);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void Unlock_ByJewelPlaysSong_ByAdSecondUnlockOffersMusicPackThenPlays()
    {
        using (var g = new GameRun())
        {
            // The jewels are seeded before ToLobby so that the launch reads 100.
            PlayerPrefs.SetInt("JewelCount", 100);
            g.ToLobby();
            int jewels = Play.Jewels;
            g.Do("call " + GameRun.Id(Play.Songs()[2].BtnUnlockJewel) + " OnPressButtonUnlockJewel");
            // The price shown as "30" on the song row is what gets taken from the jewel count.
            Assert.Equal(jewels - 30, Play.Jewels);
            // Song 3's flag is now 0, while songs 2 and 4 keep 1.
            Assert.Equal("0,1,0,1", PlayerPrefs.GetString("ListLock"));
            g.Do("wait 1.5");
            // After 1.5 seconds the unlocked song is playing: curMusic.index is 3, in the same
            // 1-based numbering as the rows.
            Assert.Equal(3, SongParser.Inst.curMusic.index);
            Assert.NotNull(Play.Gm);
            g.Do("call GameManager OnPressButtonStartCancel", "wait 1");
            Assert.False(Play.Songs()[2].LockBadge.activeSelf || Play.Songs()[2].BtnUnlockJewel.activeSelf);
            g.Do("call " + GameRun.Id(Play.Songs()[3].BtnUnlockAd) + " OnPressButtonUnlockAd");
            Assert.Contains("Ads: rewarded video shown", g.Log);
            // The rewarded ad clears song 4's flag without spending jewels.
            Assert.Equal("0,1,0,0", PlayerPrefs.GetString("ListLock"));
            g.Do("wait 1.5");
            UIPopupSpecialPackSong pack = GameRun.Find<UIPopupSpecialPackSong>();
            // This second unlock opens the song-pack offer for pack 4 first, and the song is not
            // started yet.
            Assert.Equal(4, pack.PackageIndex);
            Assert.Null(Play.Gm);
            // Closing the pack offer starts the unlocked song, and UnlockedSongsCount counts both
            // unlocks.
            g.Do("call " + GameRun.Id(pack) + " OnEventClose", "wait 1.5");
            Assert.Equal(4, SongParser.Inst.curMusic.index);
            Assert.NotNull(Play.Gm);
            Assert.Equal(2, PlayerPrefs.GetInt("UnlockedSongsCount"));
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void UnlockByJewel_ShortOfPrice_OpensJewelShopAndKeepsLock()
    {
        using (var g = new GameRun())
        {
            // Seeding 29 jewels leaves the player one short of the price of 30.
            PlayerPrefs.SetInt("JewelCount", 29);
            g.ToLobby();
            g.Do("call " + GameRun.Id(Play.Songs()[2].BtnUnlockJewel) + " OnPressButtonUnlockJewel", "wait 1.5");
            Assert.NotNull(GameRun.Find<UIPopupJewelShopDiscount>());
            Assert.Equal(29, Play.Jewels);
            Assert.True(Play.Songs()[2].LockBadge.activeSelf);
            // ListLock must still read empty: the failed purchase saves no lock list and starts no
            // game.
            Assert.Equal("", PlayerPrefs.GetString("ListLock"));
            Assert.Null(Play.Gm);
        }
    }

    [Fact]
    public void TileSkins_SelectFreeTile_UnlockByJewelsSelectsIt_Saved()
    {
        using (var g = new GameRun())
        {
            PlayerPrefs.SetInt("JewelCount", 100);
            g.ToLobby();
            int jewels = Play.Jewels;
            g.Do("call UITileSelector OnPressTileSelect");
            ItemListTile[] tiles = Tiles();
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, tiles.Select(t => t.Index));
            // Tile 2 is selected by default, and tile 4 costs 50 jewels.
            Assert.True(tiles[1].ObjSelectedFrame.activeSelf);
            Assert.Equal("50", tiles[3].TextJewelPrice.text);
            g.Do("call " + GameRun.Id(tiles[0]) + " OnPressSelectTile");
            // Choosing the free tile 1 saves TileIndex 1, moves the selection frame and changes
            // the lobby preview sprite to tile_lobby_1.
            Assert.Equal(1, PlayerPrefs.GetInt("TileIndex"));
            Assert.True(tiles[0].ObjSelectedFrame.activeSelf && !tiles[1].ObjSelectedFrame.activeSelf);
            Assert.Equal("tile_lobby_1", GameRun.Find<UITileSelector>().imgSelectedTile.sprite.name);
            g.Do("call " + GameRun.Id(tiles[3].ObjButtonJewel) + " OnPressBuyByJewel", "wait 1");
            Assert.Equal(jewels - 50, Play.Jewels);
            Assert.Equal(4, PlayerPrefs.GetInt("TileIndex"));
            // Buying tile 4 takes 50 jewels, selects it and sets its flag to 0; tile 3 keeps 1 and
            // tile 5 keeps 2.
            Assert.Equal("0,0,1,0,2", PlayerPrefs.GetString("TileLock"));
            Assert.False(tiles[3].ObjButtonJewel.activeSelf);
            Assert.Equal("tile_lobby_4", GameRun.Find<UITileSelector>().imgSelectedTile.sprite.name);
            // A first tile unlock by jewels opens no tile-pack offer.
            Assert.Null(GameRun.Find<UIPopupSpecialPack>());
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void TileByAd_NeedsThreeAdsCountSaved_SecondUnlockOffersTilePack_LockedTileNotSelectable()
    {
        using (var g = new GameRun())
        {
            PlayerPrefs.SetInt("JewelCount", 100);
            g.ToLobby();
            g.Do("call UITileSelector OnPressTileSelect");
            ItemListTile ad = Tiles()[2];
            // Pressing the ad-locked tile 3 must not select it, so TileIndex stays 2; three ads
            // are needed, shown as "3/3".
            g.Do("call " + GameRun.Id(ad) + " OnPressSelectTile");
            Assert.Equal(2, PlayerDataManager.Inst.TileIndex);
            Assert.Equal("3/3", ad.TextAdCount.text);
            // Each ad lowers the count by one, first to 2 and then to 1; the count is saved in the
            // third slot of TileAdCount, and as many lock icons stay lit as ads remain.
            for (int left = 2; left >= 1; left--)
            {
                g.Do("call " + GameRun.Id(ad.ObjButtonAd) + " OnPressAD", "wait 1");
                Assert.Equal(left + "/3", ad.TextAdCount.text);
                Assert.Equal("0,0," + left + ",0,0", PlayerPrefs.GetString("TileAdCount"));
                Assert.Equal(left, ad.ObjLockIcons.Count(i => i.activeSelf));
            }
            Assert.Equal(2, PlayerDataManager.Inst.TileIndex);
            // Tile 5 is bought with jewels first, so the ad unlock below becomes the second
            // unlock.
            g.Do("call " + GameRun.Id(Tiles()[4].ObjButtonJewel) + " OnPressBuyByJewel", "wait 1");
            Assert.Null(GameRun.Find<UIPopupSpecialPack>());
            // The third ad unlocks tile 3 and selects it, and as the second unlock it opens tile
            // pack 1; tile 4 keeps flag 2 and tile 5 is now 0.
            g.Do("call " + GameRun.Id(ad.ObjButtonAd) + " OnPressAD", "wait 1");
            Assert.Equal(3, PlayerPrefs.GetInt("TileIndex"));
            Assert.Equal("0,0,0,2,0", PlayerPrefs.GetString("TileLock"));
            Assert.Equal(1, GameRun.Find<UIPopupSpecialPack>().PackageIndex);
            Assert.Empty(EngineHost.Errors);
        }
    }

    /// <summary>
    /// This only works while the tile collection popup is open: with no popup, Find gives null and
    /// the call throws a NullReferenceException.
    /// </summary>
    static ItemListTile[] Tiles() => GameRun.Find<UIPopupTileCollection>().GetComponentsInChildren<ItemListTile>();
}
