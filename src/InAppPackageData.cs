/*
 * Tracks whether the tile, music and jewel packages were bought and decides when to offer them
 * during a session. Init must run first: it loads the package sheet into dicPackageSheetData keyed
 * by Index and reads the bought flags from ObscuredPrefs. The list items call the OnEvent methods
 * after each tile unlock, song unlock or rewarded ad. These count events in memory and, on every
 * second or third event, open a package popup whose tier depends on how much is already unlocked.
 * BuySuccessPackage grants the sheet's rewards and stores the bought flag, which stops all later
 * offers for that category.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class InAppPackageData
{
  /// <summary>
  /// Loaded from ObscuredPrefs in Init and set in BuySuccessPackage; while true, the matching
  /// OnEvent method does nothing.
  /// </summary>
  private bool alreadyBuyPackageTile;
  private bool alreadyBuyPackageMusic;
  private bool alreadyBuyPackageJewel;
  /// <summary>
  /// Per-session counters kept in memory only, so they restart from zero each launch.
  /// </summary>
  private int tileUnlockCountAtSession;
  private int musicUnlockCountAtSession;
  private int watchADCountAtSession;
  private readonly string KEY_BUY_PACKAGE_TILE = "BuyPackageTile";
  private readonly string KEY_BUY_PACKAGE_MUSIC = "BuyPackageMusic";
  private readonly string KEY_BUY_PACKAGE_JEWEL = "BuyPackageJewel";
  public Dictionary<int, InAppPackageSheetData> dicPackageSheetData = new Dictionary<int, InAppPackageSheetData>();

  public void Init()
  {
    InAppPackageSheet sheet = Resources.Load<InAppPackageSheet>("InAppPackageSheet");
    for (int i = 0; i < sheet.dataArray.Length; i++)
    {
      // Dictionary.Add throws on a repeated Index, so two sheet rows cannot share an Index, and
      // calling Init twice would throw.
      dicPackageSheetData.Add(sheet.dataArray[i].Index, sheet.dataArray[i]);
    }

    alreadyBuyPackageTile = ObscuredPrefs.GetBool(KEY_BUY_PACKAGE_TILE);
    alreadyBuyPackageMusic = ObscuredPrefs.GetBool(KEY_BUY_PACKAGE_MUSIC);
    alreadyBuyPackageJewel = ObscuredPrefs.GetBool(KEY_BUY_PACKAGE_JEWEL);
  }

  public void OnEventUnlockTile()
  {
    if (!alreadyBuyPackageTile)
    {
      tileUnlockCountAtSession += 1;
      // Offers only on every second unlock (2nd, 4th, ...) in a session.
      if (tileUnlockCountAtSession % 2 == 0)
      {
        var dicTileData = MonoSingleton<TileData>.Inst.dicTileSheetData;
        int unlockTileCount = 0;
        for (int i = 0; i < MonoSingleton<TileData>.Inst.tileDatas.dataArray.Length; i++)
        {
          // Counts tiles that the sheet lists as locked but whose runtime state is now Free,
          // meaning tiles the player has unlocked.
          if (dicTileData[MonoSingleton<TileData>.Inst.tileDatas.dataArray[i].Index].LockType == TileData.TileLockType.Free
            && MonoSingleton<TileData>.Inst.tileDatas.dataArray[i].Locktype != "Free")
          {
            unlockTileCount++;
          }
        }
        Debug.Log("Tile Unlock count = " + unlockTileCount);
        int packageIndex = 1; // 1~3
        // Maps the count to tier 1–3: 0–6 gives 1, 7–12 gives 2, 13 or more gives 3. For example,
        // 8 unlocked tiles give tier 2, which opens PopupSpecialPackageTile1 + 1.
        if (unlockTileCount >= 13)
          packageIndex = 3;
        else if (unlockTileCount >= 7)
          packageIndex = 2;

        Debug.LogWarning("TilePackage : " + packageIndex);
        // Post-increment, so the popup opens only while the shared counter was still 0. Every
        // later call just raises the counter.
        if (UIPopupTileCollection.PackagePopupOpendCount++ == 0)
        {
          MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupSpecialPackageTile1 + (packageIndex - 1));
        }
      }
    }
  }

  /// <summary>
  /// Returns true when it opened a popup and handed closeEvent to it, and false when the caller
  /// must continue by itself.
  /// </summary>
  public bool OnEventUnlockMusic(Action closeEvent)
  {
    if (!alreadyBuyPackageMusic)
    {
      musicUnlockCountAtSession += 1;
      if (musicUnlockCountAtSession % 2 == 0)
      {
        var dicMusicData = MonoSingleton<SongData>.Inst.dicMusic;
        int unlockMusicCount = 0;
        for (int i = 0; i < MonoSingleton<SongData>.Inst.SongDatas.dataArray.Length; i++)
        {
          // Counts songs that the sheet marks as locked (Locked == 1) but that are now unlocked at
          // runtime.
          if (MonoSingleton<SongData>.Inst.SongDatas.dataArray[i].Locked == 1
            && !dicMusicData[MonoSingleton<SongData>.Inst.SongDatas.dataArray[i].Index].IsLocked)
          {
            unlockMusicCount++;
          }
        }
        Debug.Log("Music Unlock count = " + unlockMusicCount);
        int packageIndex = 4; // 4~6
        // Tiers 4–6: 0–10 songs give 4, 11–20 give 5, 21 or more give 6. The popup type is offset
        // from PopupSpecialPackageMusic1 by packageIndex - 4, so 15 songs open Music1 + 1.
        if (unlockMusicCount >= 21)
          packageIndex = 6;
        else if (unlockMusicCount >= 11)
          packageIndex = 5;

        Debug.LogWarning("TilePackage : " + packageIndex);
        UIPopupSpecialPackSong popup = MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupSpecialPackageMusic1 + (packageIndex - 4)) as UIPopupSpecialPackSong;
        popup.actionCloseEvent = closeEvent;
        return true;
      }
    }
    return false;
  }

  public void OnEventRewardJewelByWatchAD()
  {
    if (!alreadyBuyPackageJewel)
    {
      watchADCountAtSession += 1;
      // Offers on every third rewarded ad in a session.
      if (watchADCountAtSession % 3 == 0)
      {
        int packageIndex = 7; // 7
        Debug.LogWarning("JewelPackage : " + packageIndex);
        // Package 7 is opened as PopupSpecialPackageTile1 + 6.
        MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupSpecialPackageTile1 + (packageIndex - 1));
      }
    }
  }

  /// <summary>
  /// index must be a key loaded by Init, or the dictionary lookup throws. A category other than
  /// "tile", "music" or "jewel" grants nothing.
  /// </summary>
  public void BuySuccessPackage(int index)
  {
    switch (dicPackageSheetData[index].Category)
    {
      case "tile":
        for (int i = 0; i < dicPackageSheetData[index].Rewardlist.Length; i++)
        {
          // Sends the analytics event with price 0 and the localized tile name for each rewarded
          // tile, then unlocks it.
          int tileIndex = dicPackageSheetData[index].Rewardlist[i];
          MonoSingleton<AppEventManager>.Inst.SendAppEventTileUnlocked("Package", 0,
              MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("CAT_NAME_" + tileIndex),
              tileIndex);

          MonoSingleton<TileData>.Inst.SetUnlock(tileIndex);
        }
        if (dicPackageSheetData[index].Jewel > 0)
        {
          MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(dicPackageSheetData[index].Jewel, AppEventManager.EarnedBy.Tile_Package);
        }
        alreadyBuyPackageTile = true;
        ObscuredPrefs.SetBool(KEY_BUY_PACKAGE_TILE, true);
        break;
      case "music":
        for (int i = 0; i < dicPackageSheetData[index].Rewardlist.Length; i++)
        {
          int songIndex = dicPackageSheetData[index].Rewardlist[i];

          var keyUnlockedSongsCount = MonoSingleton<AppEventManager>.Inst.KEY_UNLOCKED_SONGS_COUNT;
          // The += inside the argument raises the shared count first, so the new value is what
          // gets saved.
          PlayerPrefsX.SetInt(keyUnlockedSongsCount, AppEventManager.m_TempBox.UnlockedSongsCount += 1);
          MonoSingleton<AppEventManager>.Inst.SendAppEventSongUnlocked("Package", 0
                              , MonoSingleton<SongData>.Inst.dicMusic[songIndex].musicTitle
                              , songIndex
                              , "Lobby");

          MonoSingleton<SongData>.Inst.SetLock(songIndex, false);
        }
        if (dicPackageSheetData[index].Jewel > 0)
        {
          MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(dicPackageSheetData[index].Jewel, AppEventManager.EarnedBy.Music_Package);
        }
        // Refreshes every open music list so the newly unlocked songs show at once.
        UIListMusic[] uiListMusic = GameObject.FindObjectsOfType<UIListMusic>();
        if (uiListMusic != null)
        {
          for (int j = 0; j < uiListMusic.Length; j++)
          {
            uiListMusic[j].Refresh();
          }
        }
        UIListMusic.likeMusicDirtyChanged = true;
        alreadyBuyPackageMusic = true;
        ObscuredPrefs.SetBool(KEY_BUY_PACKAGE_MUSIC, true);
        break;
      case "jewel":
        alreadyBuyPackageJewel = true;
        ObscuredPrefs.SetBool(KEY_BUY_PACKAGE_JEWEL, true);
        MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(dicPackageSheetData[index].Jewel,AppEventManager.EarnedBy.Jewel_Package);
        break;
    }
  }
}
