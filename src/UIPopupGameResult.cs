/*
 * Shows the end-of-song result popup. SetData stores the run's tier, score and jewel reward, then
 * updates quests, saved jewels, and the song's best tier and score, and starts the counting and
 * star or crown animations. Start sends the game-ended analytics event from the fields SetData
 * fills, so SetData has to run before the popup's first frame. SetRecommendSong picks another song
 * to suggest and keeps its key, which the play and unlock handlers read later. While the popup is
 * open, the jewel-counter flag and the top menu's time-bonus object are switched off; OnEventClose
 * restores them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIPopupGameResult : Popup
{
    public Text textMusicName;
    public Text textScore;
    public Text textBestScore;
    public GameObject iconNewBest;

    // 실제 별 3개, 왕관 3개를 생성할 포지션
    public Transform[] PosStars;
    public Transform[] PosCrowns;

    // 실제 생성할 별, 왕관 이펙트
    public GameObject prefabEffStar;
    public GameObject prefabEffCrown;

    // 생성 대기상태의 별, 왕관
    public GameObject ObjIconsStar;
    public GameObject ObjIconsCrown;

    public Text textRewardJewel;
    public Text textRewardDoubleJewelByAD;

	public Toggle ToggleLikeSong;                   // 좋아요 표시

	[Header("Recommend Next Song")]
	public GameObject objRecommendSong;
	public Text textRecommendSongTitle;
	public Text textRecommendSongComposer;
	public GameObject btnRecommedSongPlay;          // 추천곡 플레이 버튼
	public GameObject btnRecommedSongUnlock;        // 보석 언락 버튼
	public GameObject btnRecommedSongUnlockAd;      // 광고 언락 버튼
	public Text txtRecommendSongPrice;              // 잠금가격
	public GameObject ObjRecommendSongBackPlay;     //언락 되어있는 곡 Back
	public GameObject ObjRecommendSongBackUnlock;   //언락 안 되어있는 곡 Back

	/// <summary>
	/// Static, so it keeps its value across result popups for as long as the app runs.
	/// </summary>
	static bool doCrossPromotion = true;

    /// <summary>
    /// Result tier after the cap at 5: -1 shows no star, 0 to 2 show stars, and 3 to 5 show crowns.
    /// </summary>
    int Tier;
    int Score;
    int CurBPM;
    int RetryCount;

    int JewelCount;
    /// <summary>
    /// Extra jewels the reward ad grants on top of JewelCount, at most 10.
    /// </summary>
    int JewelCountByAD;

    /// <summary>
    /// Best score before this run, taken from curMusic before SetHighestScore writes the new one.
    /// </summary>
    int HighScore;

	/// <summary>
	/// dicMusic key of the suggested song, set by SetRecommendSong and read by the play and unlock
	/// handlers.
	/// </summary>
	int selectedRecommendSongIndex;

	public void Start()
	{
		//게임 결과창이 뜰때 1회 보낸다.
		MonoSingleton<AppEventManager>.Inst.SendAppEventGameEnded( 	
																	this.Tier,
																	this.Score, 
																	this.CurBPM,
																	this.RetryCount, 
																	this.JewelCount, 
																	this.HighScore, 
																	MonoSingleton<SongParser>.Inst.curMusic.musicTitle, 
																	MonoSingleton<SongParser>.Inst.curMusic.index
																   );
		MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel(10);
		MonoSingleton<PlayerDataManager>.Inst.SetPlayCount();
	}

    /// <summary>
    /// Fills the popup from a finished run and applies its side effects in one pass: quest
    /// progress, jewel reward, stored best tier and score, leaderboard upload, recommendation and
    /// rating prompt.
    /// </summary>
    public void SetData(int tier, int score, int jewelCount, int curBPM, int retryCount, GameManager.GameMode gameMode)
    {
		this.Tier = Mathf.Min(tier, 5);	// 기존 0~5 -> 10위까지 추가 되면서 별 3개, 왕관 3개 개수 프로모션때문에 5개까지만 연출
        this.Score = score;
        this.CurBPM = curBPM;
        this.RetryCount = retryCount;
        this.JewelCount = jewelCount;
        // The ad bonus is the reward capped at 10: a reward of 25 gives +10, and a reward of 4
        // gives +4.
        this.JewelCountByAD = Mathf.Min(10, this.JewelCount);
        // Read before SetHighestScore below, so the header and the new-best icon compare against
        // the previous record, not this run.
        this.HighScore = MonoSingleton<SongParser>.Inst.curMusic.HighestScore;

        MonoSingleton<LocalizingStringManager>.Inst.SetFont(textMusicName);
        MonoSingleton<LocalizingStringManager>.Inst.SetFont(textBestScore);

        textMusicName.text = MonoSingleton<SongParser>.Inst.curMusic.index + ". " + MonoSingleton<SongParser>.Inst.curMusic.musicTitle;
        textBestScore.text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("INFO_BEST_SCORE_HEADER") + " " + HighScore;
        iconNewBest.SetActive(HighScore < score);

        // 퀘스트 체크
        MonoSingleton<QuestManager>.Inst.ClearQuest(QuestClearType.PLAY_SONG, 1);

        if (gameMode == GameManager.GameMode.Normal)
            MonoSingleton<QuestManager>.Inst.ClearQuest(QuestClearType.PLAY_SONG_NORMAL, 1);
        else
            MonoSingleton<QuestManager>.Inst.ClearQuest(QuestClearType.PLAY_SONG_HARD, 1);

        // Tiers 0 to 2 count as 1 to 3 stars, and tiers 3 to 5 count as 1 to 3 crowns (tier minus
        // 2). Tier -1 reports neither.
        if (this.Tier > -1 && this.Tier < 3)
            MonoSingleton<QuestManager>.Inst.ClearQuest(QuestClearType.GET_SONG_STAR_COUNT, this.Tier + 1);
        else if (this.Tier >= 3)
            MonoSingleton<QuestManager>.Inst.ClearQuest(QuestClearType.GET_SONG_CROWN_COUNT, this.Tier - 2);


        // Both counters start at 0 and count up; the reward counter also gets a + prefix.
        StartCoroutine(NumberAnimation(textScore, score));

        StartCoroutine(NumberAnimation(textRewardJewel, jewelCount, "+"));

        // With no reward there is nothing to double, so the whole double-by-ad panel (two levels
        // above its text) is hidden and no ad prompt event is sent.
        if (jewelCount > 0)
        {
            StartCoroutine(NumberAnimation(textRewardDoubleJewelByAD, this.JewelCountByAD, "+"));
            MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADPrompt(AppEventManager.AdPlacement.Result_Double_Jewel);
        }
        else
        {
            this.textRewardDoubleJewelByAD.transform.parent.parent.gameObject.SetActive(false);
        }

        StartCoroutine(PlayEffectTier(this.Tier));

        // 보석 업데이트
        MonoSingleton<UITopMenu>.Inst.jewelUpdate.Refresh();
        // Cleared while the popup is open; OnEventClose and the ad reward callback set it back to
        // true.
        JewelUpdate.update = false;

		// 퍼시스턴트 저장
		if( 0 < jewelCount )
		{
			MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel( jewelCount, AppEventManager.EarnedBy.Game_Reward );
		}


        // 노래 정보 갱신
        MonoSingleton<SongData>.Inst.SetTier(MonoSingleton<SongParser>.Inst.curMusic.index, Mathf.Max(MonoSingleton<SongData>.Inst.dicMusic[MonoSingleton<SongParser>.Inst.curMusic.index].Tier, this.Tier));
        MonoSingleton<SongData>.Inst.SetHighestScore(MonoSingleton<SongParser>.Inst.curMusic.index, Mathf.Max(HighScore, score));


        // 구글 플레이에 점수 업로드
        if (Application.platform == RuntimePlatform.Android)
            MonoSingleton<GPGSManager>.Inst.UpdateScoreRank();

		// A song that is already liked hides the like toggle, so it can't be unliked from here.
		if( MonoSingleton<SongParser>.Inst.curMusic.IsLike )
		{
			this.ToggleLikeSong.gameObject.SetActive(false);
		}

		// 추천 곡 셋팅
		SetRecommendSong();

		// The rating prompt appears only on the fourth game of the session and only while the
		// rate_it pref is still 0; it is built through the Android utility class.
		if( AppEventManager.m_TempBox.sessionGamePlayCount == 4 )
		{
			if( PlayerPrefs.GetInt("rate_it", 0) == 0 )
			{
				VoxelBusters.NativePlugins.Internal.IUtilityPlatform utilityAndroid = new VoxelBusters.NativePlugins.Internal.UtilityAndroid();
				VoxelBusters.NativePlugins.RateMyAppSettings nativeSettings			= VoxelBusters.NativePlugins.NPSettings.Utility.RateMyApp;
				VoxelBusters.NativePlugins.RateMyApp appVariable					= utilityAndroid.CreateRateMyApp(nativeSettings);
				appVariable.ShowDialog(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("APP_NAME"), MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("RATE_MESSAGE"), MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("RATE_BUTTON_YES"),MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("RATE_BUTTON_NO")); //Pass your title, message and button name
			}
		}

		// Hidden while the result is shown; OnEventClose shows it again.
		MonoSingleton<UITopMenu>.Inst.objJewelTimeBonus.SetActive(false);
    }


	/// <summary>
	/// Sorts every song except the current one into three candidate lists and picks randomly from
	/// the first list that isn't empty. In order of priority, these are unplayed locked songs the
	/// player can afford, locked free songs, and unplayed unlocked songs. The else-if chain puts
	/// each song into one list at most. If all three lists are empty, a random key from 1 to the
	/// dictionary's count is used, and that key may be the current song.
	/// </summary>
	void SetRecommendSong()
	{
		System.Collections.Generic.List<int> Solution01 = new System.Collections.Generic.List<int>();    //not played && locked && price > 0 && price <= 소지jewel
		System.Collections.Generic.List<int> Solution02 = new System.Collections.Generic.List<int>();    //locked && Free song
		System.Collections.Generic.List<int> Solution03 = new System.Collections.Generic.List<int>();    //not played


		foreach (Music music in MonoSingleton<SongData>.Inst.dicMusic.Values)
		{
            if (music.index == MonoSingleton<SongParser>.Inst.curMusic.index)
                continue;

			if (music.playCount == 0 && music.IsLocked && music.price > 0 && music.price <= MonoSingleton<PlayerDataManager>.Inst.JewelCount)
			{
                Solution01.Add(music.index);
            }
			else if (music.IsLocked && music.price == 0)
			{
                Solution02.Add(music.index);
            }
			else if ( music.playCount == 0 && music.IsLocked == false )
			{
                Solution03.Add(music.index);
            }
		}

		int selected = Random.Range(1, MonoSingleton<SongData>.Inst.dicMusic.Count + 1);
		if (Solution01.Count > 0)
		{
            selected = Solution01[Random.Range(0, Solution01.Count)];
        }
		else if (Solution02.Count > 0)
		{
            selected = Solution02[Random.Range(0, Solution02.Count)];
        }
		else if (Solution03.Count > 0)
		{
            selected = Solution03[Random.Range(0, Solution03.Count)];
        }

		

		Music recommendSong = MonoSingleton<SongData>.Inst.dicMusic[selected];

		MonoSingleton<LocalizingStringManager>.Inst.SetFont(this.textRecommendSongTitle);
		this.textRecommendSongTitle.text		= recommendSong.musicTitle;
		MonoSingleton<LocalizingStringManager>.Inst.SetFont(this.textRecommendSongComposer);
		this.textRecommendSongComposer.text		= recommendSong.musicComposer;
		// A locked song shows the unlock background, with the ad button when it is free and the
		// jewel button when it has a price; an unlocked song shows the play button.
		if( recommendSong.IsLocked )
		{
			this.ObjRecommendSongBackPlay.SetActive(false);
			this.ObjRecommendSongBackUnlock.SetActive(true);
			this.btnRecommedSongUnlockAd.SetActive( recommendSong.price == 0 );
			this.btnRecommedSongUnlock.SetActive( !(recommendSong.price == 0) );

			if( recommendSong.price == 0 ) //무료곡
			{
				MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADPrompt(AppEventManager.AdPlacement.Song_Unlock);
			}
		}
		else
		{
			this.btnRecommedSongPlay.SetActive(true);
			this.ObjRecommendSongBackPlay.SetActive(true);
			this.ObjRecommendSongBackUnlock.SetActive(false);
		}

		// Sets both unlock buttons again from lock state and price, so an unlocked song ends with
		// both hidden.
		this.btnRecommedSongUnlock.SetActive( recommendSong.IsLocked && recommendSong.price != 0 );
		this.btnRecommedSongUnlockAd.SetActive( recommendSong.IsLocked && recommendSong.price == 0 );
		this.txtRecommendSongPrice.text			= recommendSong.price.ToString();

		this.selectedRecommendSongIndex			= selected;
	}

    #region 콜백
    /// <summary>
    /// Grants only JewelCountByAD after a rewarded video, because SetData already added the base
    /// reward; the counter animates to the total, for example 25 + 10 = 35. Offline players get the
    /// network popup and no ad.
    /// </summary>
    public void OnPressDoubleJewelByAD()
    {
        SoundSFX.Play(SFXIndex.Click);

        if (MonoSingleton<IRVManager>.Inst.CurrentNetStatus == IRVManager.NetworkStatus.Offline)
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
        }
        else
        {
            MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Result_Double_Jewel
            , () =>
            {
                StartCoroutine(NumberAnimation(textRewardJewel, JewelCount + JewelCountByAD, "+"));
                JewelUpdate.update = true;

                // Hides the offer so the bonus can be claimed once per popup.
                this.textRewardDoubleJewelByAD.transform.parent.parent.gameObject.SetActive(false);

                // 퍼시스턴트 저장
                MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel( JewelCountByAD, AppEventManager.EarnedBy.Game_Reward_WatchAD );
                MonoSingleton<UIManager>.Inst.inAppPackageData.OnEventRewardJewelByWatchAD();
            });
        }
    }

    /// <summary>
    /// Closes the popup and reloads the game scene; curMusic stays set, unlike the lobby path,
    /// which clears it.
    /// </summary>
    public void OnPressButtonRetry()
    {
        SoundSFX.Play(SFXIndex.Click);

        OnEventClose();
        MonoSingleton<SceneControlManager>.Inst.LoadScene(SceneType.Game, SceneChangeEffect.Loading);
    }

    /// <summary>
    /// Returns to the lobby: clears curMusic, closes, opens the daily quest popup when a reward is
    /// waiting, and shows the banner ad.
    /// </summary>
    public void OnPressButtonGoToLobby()
    {
        SoundSFX.Play(SFXIndex.Click);
        MonoSingleton<SongParser>.Inst.curMusic = null;
        OnEventClose();
        if( doCrossPromotion && !MonoSingleton<PlayerDataManager>.Inst.IsFirstPlayer )	//한 세션에서만 1회 표시
        {
            doCrossPromotion = false;
        }

        if (MonoSingleton<QuestManager>.Inst.ExistRecvReward())
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupDailyQuest);
        }

        // 배너 광고 보이기
        MonoSingleton<AdNetworkManager>.Inst.ShowBanner();
    }

    /// <summary>
    /// Undoes what SetData switched off: restores the jewel counter flag and the time-bonus object,
    /// and lets PlayerDataManager check for an interstitial ad before the base close runs.
    /// </summary>
    public override void OnEventClose()
    {
        JewelUpdate.update = true;
        MonoSingleton<PlayerDataManager>.Inst.CheckInterstitalAD();
        MonoSingleton<UITopMenu>.Inst.objJewelTimeBonus.SetActive(true);

        base.OnEventClose();
    }

    /// <summary>
    /// Stores the like state on the current song and saves all likes right away.
    /// </summary>
    public void OnPressToggleLike( bool enabled )
    {
		MonoSingleton<SongParser>.Inst.curMusic.IsLike = enabled;
        SoundSFX.Play(SFXIndex.Click);
        MonoSingleton<SongData>.Inst.SaveSongLike();
    }

    #endregion

    #region 애니메이션

    // targetScore로 숫자가 증가하는 애니메이션
    IEnumerator NumberAnimation(Text txt, int targetScore, string header = null)
    {
        // t grows by three times the frame time, so the count reaches its target in about a third
        // of a second. A target of 0 or less skips the loop and leaves the header plus 0 on
        // screen.
        int currentScore = 0;
        float lerpScoreTimeDuration = 0;

        txt.text = header != null ? header + currentScore.ToString() : currentScore.ToString();

        while (currentScore < targetScore)
        {
            // Mathf.Lerp clamps t at 1, which makes currentScore equal targetScore and ends the
            // loop. The value is taken before t grows, so the first frame shows 0 again, and the
            // cast truncates: at t 0.5 a target of 25 shows 12.
            currentScore = (int)Mathf.Lerp(0, targetScore, lerpScoreTimeDuration);
            lerpScoreTimeDuration += Time.deltaTime * 3;

            txt.text = header != null ? header + currentScore.ToString() : currentScore.ToString();
            yield return null;
        }
    }

    /// <summary>
    /// Plays the tier reveal with 0.3 s between effects. Tier -1 plays the default sound and shows
    /// an empty star row, tiers 0 to 2 spawn tier + 1 star effects, and tiers 3 to 5 spawn crowns.
    /// </summary>
    IEnumerator PlayEffectTier(int tier)
    {
        if (tier == -1)
        {
            SoundSFX.Play(SFXIndex.ResultPopupDefault);
        }

        if (tier < 3)
        {
            ObjIconsStar.SetActive(true);
            ObjIconsCrown.SetActive(false);

            for (int i = 0; i < 3; i++)
            {
                // i <= tier lights stars 0 through tier, so tier 1 gives two stars and tier -1
                // gives none; the sound is the i-th entry after ResultPopupStar01 in enum order.
                if (i <= tier)
                {
                    // 별 이펙트 소리 재생
                    SoundSFX.Play(SFXIndex.ResultPopupStar01 + i);

                
                    // Each effect is parented to its slot, so PosStars needs one entry for each of
                    // the three stars.
                    Instantiate(prefabEffStar, PosStars[i]);



                    // 이펙트 대기 시간
                    yield return new WaitForSeconds(0.3f);
                }
            }
        }
        else if (tier < 6)
        {
            ObjIconsStar.SetActive(false);
            ObjIconsCrown.SetActive(true);

            for (int i = 0; i < 3; i++)
            {
                // tier % 3 maps tiers 3, 4 and 5 to one, two and three crowns.
                if (i <= tier % 3)
                {
                    // 왕관 이펙트 소리 재생
                    SoundSFX.Play(SFXIndex.ResultPopupCrown01 + i);

                    Instantiate(prefabEffCrown, PosCrowns[i]);

                    // 이펙트 대기 시간
                    yield return new WaitForSeconds(0.3f);
                }
            }
        }
    }

	/// <summary>
	/// Closes the popup and parses the suggested song, using the key SetRecommendSong stored.
	/// </summary>
	public void OnPressButtonRecommendSongPlay()
	{
		OnEventClose();		
		SoundSFX.Play(SFXIndex.GamePlayInLobby);    //게임 들어갈 때 효과음
        MonoSingleton<SongParser>.Inst.ParseTheSong(MonoSingleton<SongData>.Inst.dicMusic[this.selectedRecommendSongIndex].musicFile, MonoSingleton<SongData>.Inst.dicMusic[this.selectedRecommendSongIndex]);
    }

	/// <summary>
	/// Unlocks the suggested free song once a rewarded video finishes; offline players get the
	/// network popup instead.
	/// </summary>
	public void OnPressButtonRecommendUnlockAd()
	{
		SoundSFX.Play(SFXIndex.Click);

		if ( MonoSingleton<IRVManager>.Inst.CurrentNetStatus == IRVManager.NetworkStatus.Offline )
		{
			MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
		}
		 else
		{
			MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Song_Unlock,
			()=>
			{	
				this.UnlockRecommendSongMusic( true );
			});
		}
	}

	/// <summary>
	/// Shared unlock path for jewels and ads: it counts and saves the unlock, reports it (with
	/// price 0 for ads), clears the lock, then plays the song.
	/// </summary>
	private void UnlockRecommendSongMusic(bool isUnlockByAd)
	{
		// Pre-increment, so the saved count includes this unlock.
		PlayerPrefsX.SetInt(MonoSingleton<AppEventManager>.Inst.KEY_UNLOCKED_SONGS_COUNT, ++AppEventManager.m_TempBox.UnlockedSongsCount );

		string buyingMethod = "";
		if (isUnlockByAd == false)
			buyingMethod = "Jewel"; 
		else
			buyingMethod = "AD";
		
		MonoSingleton<AppEventManager>.Inst.SendAppEventSongUnlocked( // 노래 언락 이벤트
		  															buyingMethod,
  																	((isUnlockByAd) ? 0 : MonoSingleton<SongData>.Inst.dicMusic[this.selectedRecommendSongIndex].price),
                                                                    MonoSingleton<SongData>.Inst.dicMusic[this.selectedRecommendSongIndex].musicTitle,
                                                                    MonoSingleton<SongData>.Inst.dicMusic[this.selectedRecommendSongIndex].index, 
                                                                    "In-game" 
		  															);
		
		MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel(	7,
																				MonoSingleton<SongData>.Inst.dicMusic[this.selectedRecommendSongIndex].index,
																				MonoSingleton<SongData>.Inst.dicMusic[this.selectedRecommendSongIndex].musicTitle,
																				MonoSingleton<SongData>.Inst.dicMusic[this.selectedRecommendSongIndex].index );

		MonoSingleton<SongData>.Inst.SetLock(MonoSingleton<SongData>.Inst.dicMusic[this.selectedRecommendSongIndex].index, false);
		
		// The package handler receives the play method as a callback; when it returns false, the
		// song is started here instead.
		if(!MonoSingleton<UIManager>.Inst.inAppPackageData.OnEventUnlockMusic(this.OnPressButtonRecommendSongPlay))
		{
			this.OnPressButtonRecommendSongPlay();
		}
	}

	/// <summary>
	/// DecreaseJewel returning true means the price was paid; otherwise the reason is recorded and
	/// the jewel shop opens.
	/// </summary>
	public void OnPressButtonRecommendSongUnlockJewel()
	{
		SoundSFX.Play(SFXIndex.Click);

		if( MonoSingleton<PlayerDataManager>.Inst.DecreaseJewel(MonoSingleton<SongData>.Inst.dicMusic[this.selectedRecommendSongIndex].price, AppEventManager.Category.Unlock_Song) == true )
		{
			SoundSFX.Play(SFXIndex.UseJewelInLobby); // 보석사용 이펙트
            MonoSingleton<UITopMenu>.Inst.ShowDecreaseJewelEffect();
			this.UnlockRecommendSongMusic( false );        // 언락
		}
		else
		{
			AppEventManager.m_TempBox.jewelCategory = AppEventManager.NeededJewelsForWhat.Unlock_Song;
			MonoSingleton<PlayerDataManager>.Inst.OpenJewelShopPopup();
		}
	}

	#endregion
}
