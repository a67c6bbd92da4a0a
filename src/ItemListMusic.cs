/*
 * Drives one row of the lobby song list. SetData binds the row to a song from SongData and sets
 * its title, tier icons, lock state, badges and like toggle. It also adds a first-play hint on
 * song 1. The unlock buttons go through a rewarded ad or a jewel payment into UnlockMusic. That
 * saves the unlock, plays a flip animation, lets InAppPackageData offer a package, and then starts
 * the song either right away or when the package popup closes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class ItemListMusic : MonoBehaviour
{
  public Text textIndex;
  public Text musicTitle;
  public Text musicComposer;
  [HideInInspector]
  public TextAsset musicData;
  public GameObject StarBadge;
  public GameObject CrownBadge;
  public GameObject LockBadge;
  public GameObject LockStepOpenBadge;
  public GameObject NewBadge;
  public GameObject HotBadge;
  public GameObject BtnPlay;
  public GameObject BtnUnlockJewel;
  public GameObject BtnUnlockAd;
  public Text textPrice;
  public Text textStepOpenDesc;
  public Transform iconTier;
  public GameObject prefabActiveStar;
  public GameObject prefabInactiveStar;
  public GameObject prefabActiveCrown;
  public GameObject prefabinactiveCrown;
  public GridLayoutGroup gridLayout;
  public Toggle ToggleLike;
  public GameObject prefabTouchThis;

  /// <summary>
  /// Set by SetData; every button handler reads it, so SetData must run before any of them.
  /// </summary>
  private Music music;

  private UILobby.TabMenu listByTabMenu;
  private Tweener btnPlayTweener;
  private GameObject objTouchThis;

  private int index;
  public int Index { get { return index; } }
  /// <summary>
  /// Rows can be bound again to other songs, so every piece of UI state is reset here, not only
  /// set.
  /// </summary>
  public void SetData(int index, UILobby.TabMenu tabMenu)
  {
    this.index = index;
    this.listByTabMenu = tabMenu;
    // Unity's Destroy runs at the end of the frame, so the children array keeps its length during
    // the loop and all old tier icons are removed.
    for (int i = 0; i < iconTier.GetComponentsInChildren<LayoutElement>().Length; i++)
    {
      Destroy(iconTier.GetComponentsInChildren<LayoutElement>()[i].gameObject);
    }

    music = MonoSingleton<SongData>.Inst.dicMusic[index];

    musicData = music.musicFile;
    textIndex.text = index.ToString();

    MonoSingleton<LocalizingStringManager>.Inst.SetFont(musicTitle);
    MonoSingleton<LocalizingStringManager>.Inst.SetFont(musicComposer);
    musicTitle.text = music.musicTitle;
    musicComposer.text = music.musicComposer;

    // Tiers 0–2 show three stars with Tier + 1 of them lit: Tier 1 lights two. Tiers 3–5 show
    // crowns with Tier % 3 + 1 lit: Tier 4 lights two. Tier 6 or higher adds no icons and leaves
    // the badges unchanged.
    if (music.Tier < 3)
    {
      StarBadge.SetActive(true);
      CrownBadge.SetActive(false);
      gridLayout.cellSize = new Vector2(32f, 30f);
      for (int i = 0; i < 3; i++)
      {
        if (i <= music.Tier)
        {
          SetTierIcon(prefabActiveStar);
        }
        else
        {
          SetTierIcon(prefabInactiveStar);
        }
      }
    }
    else if (music.Tier < 6)
    {
      StarBadge.SetActive(false);
      CrownBadge.SetActive(true);
      gridLayout.cellSize = new Vector2(40f, 32f);
      for (int i = 0; i < 3; i++)
      {
        if (i <= (music.Tier % 3))
        {
          SetTierIcon(prefabActiveCrown);
        }
        else
        {
          SetTierIcon(prefabinactiveCrown);
        }
      }
    }

    // Step-open songs (index above 1, stepOpen above 0) unlock through the previous song's tier
    // instead of a price. The step badge shows while the previous song's Tier < stepOpen - 1. For
    // example, stepOpen 2 needs the previous song at tier 1.
    if (music.index > 1 && music.stepOpen > 0)
    {
      LockBadge.SetActive(false);
      BtnUnlockJewel.SetActive(false);
      BtnUnlockAd.SetActive(false);
      LockStepOpenBadge.SetActive(MonoSingleton<SongData>.Inst.dicMusic[music.index - 1].Tier < music.stepOpen - 1);

      // stepOpen 4–6 count crowns, so the text shows stepOpen - 3 (5 shows 2). Lower values show
      // the star count unchanged.
      if (music.stepOpen > 3)
      {
        textStepOpenDesc.text = string.Format("'{0}' {1}",
          MonoSingleton<SongData>.Inst.dicMusic[music.index - 1].musicTitle,
          string.Format(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("MUSIC_UNLOCK_STEP_OPEN_BY_CROWN"), music.stepOpen - 3));
      }
      else
      {
        textStepOpenDesc.text = string.Format("'{0}' {1}",
          MonoSingleton<SongData>.Inst.dicMusic[music.index - 1].musicTitle,
          string.Format(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("MUSIC_UNLOCK_STEP_OPEN_BY_STAR"), music.stepOpen));
      }
    }
    else
    {
      LockBadge.SetActive(music.IsLocked);
      // A nonzero price offers the jewel button, and a price of 0 offers the ad button instead.
      BtnUnlockJewel.SetActive(music.IsLocked && music.price != 0);
      BtnUnlockAd.SetActive(music.IsLocked && music.price == 0);
      textPrice.text = music.price.ToString();
    }

    NewBadge.SetActive(false);
    HotBadge.SetActive(false);

    if (music.Tag == 1)
    {
      NewBadge.SetActive(true);
    }
    else if (music.Tag == 2)
    {
      HotBadge.SetActive(true);
    }

    // While this flag is true, OnPressToggleLike only records the value with no sound, save or
    // dirty flag. Setting isOn here therefore does not act as a user press.
    toggleMuteSound = true;
    ToggleLike.isOn = music.IsLike;
    toggleMuteSound = false;


    // Before the first play ever, song 1's play button pulses forever (SetLoops(-1)). Its Animator
    // is turned off so it cannot override the scale, and a touch hint is attached.
    if (MonoSingleton<PlayerDataManager>.Inst.TotalPlayCount == 0 && index == 1)
    {
      btnPlayTweener = BtnPlay.transform.DOScale(1.1f, 1.0f).SetLoops(-1);
      BtnPlay.GetComponent<Animator>().enabled = false;

      objTouchThis = Instantiate<GameObject>(prefabTouchThis);
      objTouchThis.transform.SetParent(transform, false);
      objTouchThis.transform.localPosition = new Vector2(152f, -1.2f);
    }
    else if (objTouchThis != null)
    {
      // A rebound row drops any hint and pulse left from earlier and restores the button's scale.
      Destroy(objTouchThis);
      if (btnPlayTweener != null)
      {
        btnPlayTweener.Kill();
        BtnPlay.transform.localScale = Vector3.one;
        btnPlayTweener = null;
      }
    }
  }

  private void SetTierIcon(GameObject prefab)
  {
    // Placed under iconTier so the grid layout arranges it and the next SetData clears it.
    GameObject icon = Instantiate<GameObject>(prefab, iconTier);
    icon.SetActive(true);
  }

  public void OnPressButtonPlay()
  {
    // Stops the tutorial pulse before the Animator is switched back on.
    if (btnPlayTweener != null)
    {
      btnPlayTweener.Kill();
      BtnPlay.transform.localScale = Vector3.one;
      btnPlayTweener = null;
    }

    SoundSFX.Play(SFXIndex.GamePlayInLobby);
    BtnPlay.GetComponent<Animator>().enabled = true;
    MonoSingleton<SongParser>.Inst.ParseTheSong(musicData, music);
  }

  private bool toggleMuteSound = true;
  public void OnPressToggleLike(bool enabled)
  {
    // The like value is always stored. Saving and the list's dirty flag happen only for real
    // presses.
    music.IsLike = enabled;

    if (toggleMuteSound == false)
    {
      SoundSFX.Play(SFXIndex.Click);

      MonoSingleton<SongData>.Inst.SaveSongLike();
      UIListMusic.likeMusicDirtyChanged = true;
    }

    // On the Like tab, an unliked song drops out of the list right away.
    if (listByTabMenu == UILobby.TabMenu.Like && music.IsLike == false)
    {
      Destroy(this.gameObject);
    }
  }

  public void OnPressButtonUnlockAd()
  {
    SoundSFX.Play(SFXIndex.Click);

    if (MonoSingleton<IRVManager>.Inst.CurrentNetStatus == IRVManager.NetworkStatus.Offline)
    {
      MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
      return;
    }

    // The song unlocks only in the ad's completion callback.
    MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Song_Unlock, () =>
    {
      UnlockMusic(true);
    });
  }

  public void OnPressButtonUnlockJewel()
  {
    SoundSFX.Play(SFXIndex.Click);

    // DecreaseJewel returns false when the jewels are not spent. In that case the reason is
    // recorded and the shop opens.
    if (MonoSingleton<PlayerDataManager>.Inst.DecreaseJewel(music.price, AppEventManager.Category.Unlock_Song))
    {
      SoundSFX.Play(SFXIndex.UseJewelInLobby);
      MonoSingleton<UITopMenu>.Inst.ShowDecreaseJewelEffect();

      UnlockMusic(false);
    }
    else
    {
      AppEventManager.m_TempBox.jewelCategory = AppEventManager.NeededJewelsForWhat.Unlock_Song;
      MonoSingleton<PlayerDataManager>.Inst.OpenJewelShopPopup();
    }
  }

  private void UnlockMusic(bool isUnlockByAd)
  {
    var keyUnlockedSongsCount = MonoSingleton<AppEventManager>.Inst.KEY_UNLOCKED_SONGS_COUNT;
    // The shared unlocked-songs count is raised before saving, so the stored value includes this
    // song.
    PlayerPrefsX.SetInt(keyUnlockedSongsCount, AppEventManager.m_TempBox.UnlockedSongsCount += 1);
    // Ad unlocks report a price of 0, and jewel unlocks report the song's price.
    MonoSingleton<AppEventManager>.Inst.SendAppEventSongUnlocked(isUnlockByAd ? "AD" : "Jewel"
                                                                        , isUnlockByAd ? 0 : music.price
                                                                        , music.musicTitle
                                                                        , music.index
                                                                        , "Lobby");

    MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel(7, music.index, music.musicTitle, music.index);

    MonoSingleton<SongData>.Inst.SetLock(music.index, false);

    StartCoroutine(PlayEffectUnlockMusic());

  }

  private IEnumerator PlayEffectUnlockMusic()
  {
    float time = 1.0f;
    // Turns each lock element 90° about Y over one second so it ends edge-on, then hides it.
    BtnUnlockAd.transform.DOLocalRotate(new Vector3(0, 90, 0), time, RotateMode.LocalAxisAdd).SetEase(Ease.InBounce);
    BtnUnlockJewel.transform.DOLocalRotate(new Vector3(0, 90, 0), time, RotateMode.LocalAxisAdd).SetEase(Ease.InBounce);
    LockBadge.transform.DOLocalRotate(new Vector3(0, 90, 0), time, RotateMode.LocalAxisAdd).SetEase(Ease.InBounce);

    // Stops further presses on the unlock buttons while the animation runs.
    BtnUnlockAd.GetComponent<Image>().raycastTarget = false;
    BtnUnlockJewel.GetComponent<Image>().raycastTarget = false;

    yield return new WaitForSeconds(time);

    BtnUnlockAd.SetActive(false);
    BtnUnlockJewel.SetActive(false);
    LockBadge.SetActive(false);

    // If a package popup opens, playing waits until that popup closes, because OnPressButtonPlay
    // is its close event. Otherwise the song starts now.
    if (!MonoSingleton<UIManager>.Inst.inAppPackageData.OnEventUnlockMusic(OnPressButtonPlay))
    {
      OnPressButtonPlay();
    }
  }
}
