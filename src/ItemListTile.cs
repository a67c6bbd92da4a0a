/*
 * Drives one tile in the tile collection popup. SetData binds it to a tile index from TileData and
 * shows its badges, sprite, lock type, ad progress and selected frame. A free tile can be
 * selected. A locked one goes back to the popup. Ad and jewel unlocks send analytics and then run
 * waitUnlockEffect. That coroutine blocks input during the effect, uses up an ad count or unlocks
 * at once, and on unlock selects the tile and lets InAppPackageData offer a package.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ItemListTile : MonoBehaviour
{
  private int index;
  public int Index { get { return index; } }

  public Image ImageTile;
  public GameObject NewBadge;
  public GameObject HotBadge;
  public GameObject PremiumBadge;
  public GameObject ObjButtonAd;
  public GameObject ObjButtonJewel;
  public Text TextJewelPrice;
  public GameObject ObjSelectedFrame;
  public GameObject ObjLockByJewel;
  public GameObject ObjLockByAD;
  public GameObject[] ObjLockIcons;
  public Text TextAdCount;
  public GameObject PrefabUnlockEffect;

  /// <summary>
  /// The owning popup, which gets the selection callbacks. SetData must set it before any press.
  /// </summary>
  private UIPopupTileCollection popupData;

  void Start()
  {
  }

  public void SetData(int index, UIPopupTileCollection popupData)
  {
    this.index = index;
    this.popupData = popupData;
    // Tag 1 shows New, 2 shows Hot and 3 shows Premium; any other tag shows none.
    this.NewBadge.SetActive(MonoSingleton<TileData>.Inst.dicTileSheetData[index].Tag == 1);
    this.HotBadge.SetActive(MonoSingleton<TileData>.Inst.dicTileSheetData[index].Tag == 2);
    this.PremiumBadge.SetActive(MonoSingleton<TileData>.Inst.dicTileSheetData[index].Tag == 3);
    // The sprite list is zero-based while tile indices start at 1, so tile 1 uses sprite 0.
    this.ImageTile.sprite = MonoSingleton<TileData>.Inst.listSingleTileSprite[index - 1];

    ChangeLockType(MonoSingleton<TileData>.Inst.dicTileSheetData[index].LockType);

    if (MonoSingleton<TileData>.Inst.dicTileSheetData[index].LockType == TileData.TileLockType.Ad)
    {
      UpdateAdCount(index);
    }

    ObjSelectedFrame.SetActive(MonoSingleton<PlayerDataManager>.Inst.TileIndex == index);
  }

  private void UpdateAdCount(int index)
  {
    // Shows the runtime AdCount against the sheet total. Icon i is visible while i < AdCount, so
    // AdCount 2 shows the first two lock icons.
    TextAdCount.text = string.Format("{0}/{1}", MonoSingleton<TileData>.Inst.dicTileSheetData[index].AdCount, MonoSingleton<TileData>.Inst.GetSheetAdCount(index));
    for (int i = 0; i < ObjLockIcons.Length; i++)
    {
      ObjLockIcons[i].SetActive(i < MonoSingleton<TileData>.Inst.dicTileSheetData[index].AdCount);
    }
  }

  public void OnPressAD()
  {
    SoundSFX.Play(SFXIndex.Click);

    if (MonoSingleton<IRVManager>.Inst.CurrentNetStatus == IRVManager.NetworkStatus.Offline)
    {
      MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
      return;
    }

    // The tile advances only in the ad's completion callback.
    MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Tile_Unlock, () =>
    {
      UnlockTile(true);
    });
  }

  public void OnPressBuyByJewel()
  {
    SoundSFX.Play(SFXIndex.Click);

    // When DecreaseJewel fails, the reason is recorded and the jewel shop opens instead.
    if (MonoSingleton<PlayerDataManager>.Inst.DecreaseJewel(MonoSingleton<TileData>.Inst.dicTileSheetData[index].Price, AppEventManager.Category.Unlock_Tile))
    {
      MonoSingleton<UITopMenu>.Inst.ShowDecreaseJewelEffect();
      UnlockTile(false);
    }
    else
    {
      AppEventManager.m_TempBox.jewelCategory = AppEventManager.NeededJewelsForWhat.Unlock_Tile;
      MonoSingleton<PlayerDataManager>.Inst.OpenJewelShopPopup();
    }
  }

  public void OnPressSelectTile()
  {
    PlayTileSound();
    // Only a free tile that is not already selected changes the selection. Locked tiles and a
    // press on the current tile both go to the popup.
    if (MonoSingleton<TileData>.Inst.dicTileSheetData[index].LockType == TileData.TileLockType.Free
      && index != MonoSingleton<PlayerDataManager>.Inst.TileIndex)
    {
      SoundSFX.Play(SFXIndex.Click);

      MonoSingleton<AppEventManager>.Inst.SendAppEventTileChanged(MonoSingleton<PlayerDataManager>.Inst.TileIndex, index);
      MonoSingleton<PlayerDataManager>.Inst.SetTileIndex(index);
      SelectedTile(true);

      popupData.OnEventTileSelectedCallBack();
    }
    else
    {
      popupData.OnPressSelectLockedTile(index);
    }
  }

  public void SelectedTile(bool selected)
  {
    ObjSelectedFrame.SetActive(selected);
  }

  private void PlayTileSound()
  {
    // Voice is a 1-based offset from Tile_Match1, so Voice 1 plays Tile_Match1 and Voice 3 plays
    // two entries later.
    SoundSFX.Play((SFXIndex)((int)SFXIndex.Tile_Match1 + MonoSingleton<TileData>.Inst.dicTileSheetData[index].Voice - 1));
  }

  private void UnlockTile(bool isReviveForAd)
  {
    // Analytics are sent now, and the real unlock waits for the effect in waitUnlockEffect.
    MonoSingleton<AppEventManager>.Inst.SendAppEventTileUnlocked(isReviveForAd ? "AD" : "Jewel"
                                                                        , isReviveForAd ? 0 : MonoSingleton<TileData>.Inst.dicTileSheetData[index].Price
                                                                        , MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("CAT_NAME_" + index)
                                                                        , index);

    StartCoroutine(waitUnlockEffect(isReviveForAd));
  }

  private void ChangeLockType(TileData.TileLockType newLockType)
  {
    // An unlisted lock type leaves the lock objects as they are.
    switch (newLockType)
    {
      case TileData.TileLockType.Free:
        ObjLockByAD.SetActive(false);
        ObjLockByJewel.SetActive(false);
        ObjButtonAd.SetActive(false);
        ObjButtonJewel.SetActive(false);
        break;
      case TileData.TileLockType.Ad:
        ObjLockByJewel.SetActive(false);
        ObjLockByAD.SetActive(true);
        ObjButtonAd.SetActive(true);
        ObjButtonJewel.SetActive(false);
        break;
      case TileData.TileLockType.Jewel:
        ObjLockByAD.SetActive(false);
        ObjLockByJewel.SetActive(true);
        ObjButtonAd.SetActive(false);
        ObjButtonJewel.SetActive(true);
        TextJewelPrice.text = MonoSingleton<TileData>.Inst.dicTileSheetData[index].Price + "";
        break;
      default:
        break;
    }
  }

  private IEnumerator waitUnlockEffect(bool isAd)
  {
    // Input stays off for the 0.85 s effect, and the effect object is destroyed after the same
    // time.
    MonoSingleton<UIManager>.Inst.DisableEventSystem();
    GameObject objEffect = Instantiate<GameObject>(PrefabUnlockEffect);
    Destroy(objEffect, 0.85f);
    objEffect.transform.SetParent(ObjLockByAD.transform.parent, false);
    objEffect.transform.localPosition = new Vector3(-2.7f, -118.7f, 0f);
    yield return new WaitForSeconds(0.85f);
    SoundSFX.Play(SFXIndex.UseJewelInLobby);

    var unlockTile = false;

    if (isAd)
    {
      // For ad tiles AdCount counts down the ads still needed. For example, 1 becomes 0 and
      // unlocks the tile, while 3 becomes 2 and only updates the progress.
      MonoSingleton<TileData>.Inst.dicTileSheetData[index].AdCount--;
      if (MonoSingleton<TileData>.Inst.dicTileSheetData[index].AdCount <= 0)
      {
        unlockTile = true;
      }

      MonoSingleton<TileData>.Inst.SetUnlockForAdCount(index, MonoSingleton<TileData>.Inst.dicTileSheetData[index].AdCount);
      UpdateAdCount(index);
    }
    else
    {
      unlockTile = true;
    }

    if (unlockTile)
    {
      // On unlock the tile becomes free and selected, the package offer check runs, and the popup
      // is notified.
      MonoSingleton<TileData>.Inst.SetUnlock(index);
      MonoSingleton<PlayerDataManager>.Inst.SetTileIndex(index);

      ChangeLockType(TileData.TileLockType.Free);
      MonoSingleton<UIManager>.Inst.inAppPackageData.OnEventUnlockTile();
      SelectedTile(true);
      popupData.OnEventTileSelectedCallBack();
    }
    MonoSingleton<UIManager>.Inst.EnableEventSystem();
  }
}
