/*
 * Runs one play session of a scrolling tile game. Start places seven rows above view, and
 * OnPressButtonStart launches GameLoop, which advances a clock, spawns one row each
 * IntervalOfCreatingTime and slides tileRowContainer down one row height per interval.
 * IncreaseClearRow raises tier, jewels and curBPM at upgrade points, and rebases currentTime so
 * spawning stays in step with the scroll. At the song's end a bonus round spawns temporary rows,
 * then restores the saved clock, row count and container position. FailGame, PauseGame and
 * RestartGame stop or freeze play and place an extra row holding a resume button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoSingleton<GameManager>
{
	public enum GameMode
	{
		Normal,
		Endless
	}

	/// <summary>
	/// Vertical distance in canvas units between consecutive rows; the scroll moves this far per
	/// IntervalOfCreatingTime, so one row passes per spawn.
	/// </summary>
	public readonly float ShowingTimePerTile = 285f;

	/// <summary>
	/// Seconds between row spawns at curBPM, from GetDurationOfSingleNote; recomputed whenever
	/// curBPM changes.
	/// </summary>
	public float IntervalOfCreatingTime;

	public float curBPM;

	/// <summary>
	/// Play clock in seconds; a row spawns once it passes IntervalOfCreatingTime * createdNoteRow,
	/// so after any interval change it must be reset to that product.
	/// </summary>
	public float currentTime;

	[HideInInspector]
	public GameManager.GameMode gameMode;

	public Transform tileRowContainer;

	public TileRow tileRowPrefab;

	private List<Chord> ChordsOfCurrentRow;

	/// <summary>
	/// Number the next song row will get, equal to the count of song rows spawned so far.
	/// </summary>
	private int createdNoteRow;

	/// <summary>
	/// Number of the next row to clear; IsClearRow compares against it, and pause and restart look
	/// up the row with this number.
	/// </summary>
	public int clearRow;

	private bool isPausing;

	/// <summary>
	/// Local y of the most recent row; each spawn adds ShowingTimePerTile first. ResetData in Start
	/// replaces this 1200 starting value.
	/// </summary>
	private float lastTileGeneratedPosition = 1200f;

	/// <summary>
	/// Latest EffectUpgradeTier coroutine, kept so ProcessBonusTime can stop it.
	/// </summary>
	private Coroutine upgradeTier;

	public CanvasScaler canvasScaler;

	public Sprite[] arraySpriteBG;

	public Sprite[] arraySpriteBGEventChristmas;

	public Image ImgBG;

	public Image ImgTierChageEffectBG;

	public GameObject UITier;

	public Text textScore;

	public Text textDesc;

	public GameObject UIJewel;

	public Transform PosStartButton;

	public GameObject EffDecreaseJewel;

	public GameObject EffStarOn;

	public GameObject EffCrownOn;

	public GameObject objButtonStartCancel;

	public TileGameTexture tileGameTextures;

	/// <summary>
	/// -1 until the first upgrade; EffectUpgradeTier shows stars for 0 to 2 and crowns for 3 to 5.
	/// </summary>
	public int tier = -1;

	/// <summary>
	/// Counts upgrades from -1 like tier and sets curBPM in IncreaseClearRow; ResetData does not
	/// reset it.
	/// </summary>
	private int subTier = -1;

	public GameObject[] ObjTierStar = new GameObject[3];

	public GameObject[] ObjTierCrown = new GameObject[3];

	/// <summary>
	/// Cached vectors used to reset each spawned row's position and scale after reparenting.
	/// </summary>
	private Vector3 zero = Vector3.zero;

	private Vector3 one = Vector3.one;

	public bool isPlaying
	{
		get;
		private set;
	}

	public bool isBonusPlaying
	{
		get;
		private set;
	}

	/// <summary>
	/// Incremented by RestartGame and passed to the result popup.
	/// </summary>
	public int retryCount
	{
		get;
		private set;
	}

	/// <summary>
	/// Jewel total from tier upgrades, added to through SaveJewel.
	/// </summary>
	public int savedJewel
	{
		get;
		private set;
	}

	public int bonusJewel
	{
		get;
		private set;
	}

	public int curScore
	{
		get;
		private set;
	}

	public int orgScore
	{
		get;
		private set;
	}

	private void Start()
	{
		// Runs first because the spawn loop below reads the IntervalOfCreatingTime and
		// lastTileGeneratedPosition it sets.
		ResetData();
		MonoSingleton<SongData>.Inst.SetPlayCount(MonoSingleton<SongParser>.Inst.curMusic.index, ++MonoSingleton<SongParser>.Inst.curMusic.playCount);
		MonoSingleton<PlayerDataManager>.Inst.TotalPlayCount++;
		MonoSingleton<PlayerDataManager>.Inst.PlayCountForInterstitialAd++;
		AppEventManager.m_TempBox.sessionGamePlayCount++;
		MonoSingleton<AppEventManager>.Inst.SendAppEventGameStarted(MonoSingleton<SongParser>.Inst.curMusic.musicTitle, MonoSingleton<SongParser>.Inst.curMusic.index);
		MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel(9);
		MonoSingleton<LocalizingStringManager>.Inst.SetFont(textDesc);
		// Seven rows are made: an empty row numbered -1, then song rows 0 to 5. Setting
		// currentTime to six intervals makes GameLoop spawn row 6 on its first running frame.
		int preSpawnedRowCount = 6;
		currentTime = IntervalOfCreatingTime * preSpawnedRowCount;
		for (int i = -1; i < preSpawnedRowCount; i++)
		{
			// Example: on a canvas 1920 high, ResetData starts at 2490, so row -1 sits at 2775 and
			// rows 0 to 5 at 3060 to 4485.
			lastTileGeneratedPosition += ShowingTimePerTile;
			if (i == -1)
			{
				GameObject rowObject = SpawnString.Spawn(SpawnStringType.TileRow);
				rowObject.transform.SetParent(tileRowContainer);
				rowObject.transform.localPosition = zero;
				rowObject.transform.localScale = one;
				TileRow tileRow = rowObject.GetComponent<TileRow>();
				tileRow.transform.localPosition = new Vector3(0f, lastTileGeneratedPosition);
				// Newer rows go first among siblings, so older, lower rows draw over them.
				tileRow.transform.SetAsFirstSibling();
				tileRow.SetData(null, i, bonusTile: false, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
			}
			else
			{
				ChordsOfCurrentRow = MonoSingleton<SongParser>.Inst.GetChords(createdNoteRow);
				GameObject rowObject = SpawnString.Spawn(SpawnStringType.TileRow);
				rowObject.transform.SetParent(tileRowContainer);
				rowObject.transform.localPosition = zero;
				rowObject.transform.localScale = one;
				TileRow tileRow = rowObject.GetComponent<TileRow>();
				tileRow.transform.localPosition = new Vector3(0f, lastTileGeneratedPosition);
				tileRow.transform.SetAsFirstSibling();
				tileRow.SetData(ChordsOfCurrentRow, createdNoteRow, bonusTile: false, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
				createdNoteRow++;
			}
		}
		// Shifts the container down six row heights; in the example above, row -1 ends up at y
		// 1065 relative to the container's parent.
		tileRowContainer.transform.localPosition = new Vector3(0f, -ShowingTimePerTile * preSpawnedRowCount, 0f);
		objButtonStartCancel.SetActive(true);
		if (!PlayerPrefsX.GetBool(MonoSingleton<PlayerDataManager>.Inst.KEY_IS_TUTORIAL_SHOWN))
		{
			MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupTutorial);
		}
	}

	private IEnumerator GameLoop()
	{
		// Endless mode starts at rushBPM instead of the song's bpm; OnPressButtonStart starts this
		// loop only while retryCount is 0.
		if (retryCount == 0 && gameMode == GameMode.Endless)
		{
			curBPM = MonoSingleton<SongParser>.Inst.rushBPM;
			IntervalOfCreatingTime = GetDurationOfSingleNote(curBPM);
		}
		ObjTierStar[0].SetActive(true);
		// Runs until a Normal-mode song ends; while isPlaying is false it only yields, which is
		// how pause and failure freeze both the clock and the scroll.
		while (true)
		{
			if (isPlaying)
			{
				currentTime += Time.deltaTime;
				// At most one row spawns per frame, even if the clock has passed several
				// thresholds.
				if (currentTime > IntervalOfCreatingTime * createdNoteRow)
				{
					bool isEndSong = MonoSingleton<SongParser>.Inst.IsEndOfSong(createdNoteRow);
					// The song's end starts the bonus round only when loop is 1; otherwise
					// spawning just continues.
					if (isEndSong && MonoSingleton<SongParser>.Inst.loop == 1)
					{
						isBonusPlaying = true;
						yield return StartCoroutine(ProcessBonusTime());
						isBonusPlaying = false;
						// curBPM may have changed during the bonus round, so the interval is
						// recomputed and the clock rebased to the restored row count.
						IntervalOfCreatingTime = GetDurationOfSingleNote(curBPM);
						currentTime = IntervalOfCreatingTime * createdNoteRow;
						// Normal mode ends the session with the result popup and a lobby load;
						// Endless mode keeps spawning from the restored row.
						if (gameMode == GameMode.Normal)
						{
							(MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupGameResult) as UIPopupGameResult).SetData(tier, curScore, savedJewel, (int)curBPM, retryCount, GameMode.Normal);
							MonoSingleton<SceneControlManager>.Inst.LoadScene(SceneType.Lobby);
							break;
						}
					}
					ChordsOfCurrentRow = MonoSingleton<SongParser>.Inst.GetChords(createdNoteRow);
					lastTileGeneratedPosition += ShowingTimePerTile;
					GameObject rowObject = SpawnString.Spawn(SpawnStringType.TileRow);
					rowObject.transform.SetParent(tileRowContainer);
					rowObject.transform.localPosition = zero;
					rowObject.transform.localScale = one;
					TileRow tileRow = rowObject.GetComponent<TileRow>();
					tileRow.transform.localPosition = new Vector3(0f, lastTileGeneratedPosition);
					tileRow.transform.SetAsFirstSibling();
					tileRow.SetData(ChordsOfCurrentRow, createdNoteRow, bonusTile: false, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
					createdNoteRow++;
				}
				// Moves down one row height per interval; at a 0.5 s interval the container drops
				// 570 units per second.
				tileRowContainer.transform.localPosition -= new Vector3(0f, Time.deltaTime * ShowingTimePerTile / IntervalOfCreatingTime, 0f);
			}
			yield return null;
		}
	}

	private IEnumerator EffectUpgradeTier()
	{
		// Shows the tier banner in place of the score for three seconds in total, with the jewel
		// counter refreshed by PlayEffectGetJewel.
		UITier.SetActive(true);
		textScore.gameObject.SetActive(false);
		UIJewel.SetActive(true);
		PlayEffectGetJewel();
		if (tier < 3)
		{
			// The background change is skipped when arraySpriteBG has no sprite for this tier.
			if (arraySpriteBG.Length > tier)
			{
				StartCoroutine(ProcessFadeBG(tier));
			}
			ObjTierStar[tier].SetActive(true);
			GameObject starEffect = UnityEngine.Object.Instantiate(EffStarOn, ObjTierStar[tier].transform);
			starEffect.transform.localPosition = Vector3.zero;
			yield return new WaitForSeconds(1f);
			UnityEngine.Object.Destroy(starEffect);
		}
		else if (tier < 6)
		{
			foreach (GameObject star in ObjTierStar)
			{
				star.SetActive(false);
			}
			// Tiers 3, 4 and 5 map to crowns 0, 1 and 2 after all stars are hidden.
			ObjTierCrown[tier % 3].SetActive(true);
			GameObject crownEffect = UnityEngine.Object.Instantiate(EffCrownOn, ObjTierCrown[tier % 3].transform);
			crownEffect.transform.localPosition = Vector3.zero;
			yield return new WaitForSeconds(1f);
			UnityEngine.Object.Destroy(crownEffect);
		}
		yield return new WaitForSeconds(2f);
		UITier.SetActive(false);
		textScore.gameObject.SetActive(true);
		// The jewel counter stays visible only while a bonus round runs.
		UIJewel.SetActive(isBonusPlaying);
	}

	private IEnumerator ProcessBonusTime()
	{
		SoundSFX.Play(SFXIndex.BonusTimeStart);
		// Stops the latest tier effect; a tier effect that ends during the bonus round leaves the
		// bonus jewel display shown.
		if (upgradeTier != null)
		{
			StopCoroutine(upgradeTier);
		}
		StartCoroutine(ProcessShowingTextDesc(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("GAME_TEXT_BONUS_TIME")));
		UIJewel.SetActive(true);
		UITier.SetActive(false);
		// Saves the clock, row count, spawn position and scroll so the song resumes exactly where
		// the bonus round began.
		float prevCurrentTime = currentTime;
		float prevLastTileGeneratedPosition = lastTileGeneratedPosition;
		int prevCreatedNotedRows = createdNoteRow;
		Vector3 prevPosition = tileRowContainer.transform.localPosition;
		int WaitDestroying = 0;
		int bonusTileCount = 0;
		// In either mode the target is 18 bonus tiles when the song's stored Tier is below 2
		// (including -1) and 8 otherwise.
		int settedBonusTileCount = 8;
		if (gameMode == GameMode.Normal && MonoSingleton<SongParser>.Inst.curMusic.Tier < 2)
		{
			settedBonusTileCount = 18;
		}
		else if (gameMode == GameMode.Endless)
		{
			settedBonusTileCount = ((MonoSingleton<SongParser>.Inst.curMusic.Tier >= 2) ? 8 : 18);
		}
		int createdBonusRowCount = 0;
		List<TileRow> listBonusTiled = new List<TileRow>();
		// After the tile target is met, spawning stops and the round waits twice as many empty
		// intervals as bonus rows were made, plus one; bonus rows still in play then are despawned,
		// so none keeps a row number that the song's rows reach next.
		while (WaitDestroying < createdBonusRowCount * 2 + 1)
		{
			if (isPlaying)
			{
				currentTime += Time.deltaTime;
				if (currentTime > IntervalOfCreatingTime * createdNoteRow)
				{
					if (bonusTileCount < settedBonusTileCount)
					{
						lastTileGeneratedPosition += ShowingTimePerTile;
						// Unlike song rows, bonus rows increment createdNoteRow before SetData;
						// after song rows 0 to N-1, the first bonus row gets N+1.
						createdNoteRow++;
						GameObject rowObject = SpawnString.Spawn(SpawnStringType.TileRow);
						rowObject.transform.SetParent(tileRowContainer);
						rowObject.transform.localPosition = zero;
						rowObject.transform.localScale = one;
						TileRow bonusRow = rowObject.GetComponent<TileRow>();
						bonusRow.transform.localPosition = new Vector3(0f, lastTileGeneratedPosition);
						bonusRow.transform.SetAsFirstSibling();
						// SetData's returned count is added, and rows keep spawning until the sum
						// reaches the target, so the total can overshoot it.
						bonusTileCount += bonusRow.SetData(null, createdNoteRow, bonusTile: true, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
						listBonusTiled.Add(bonusRow);
						Debug.Log("bonusTileCOunt = " + bonusTileCount);
						createdBonusRowCount++;
					}
					else
					{
						// Empty intervals still advance createdNoteRow and the spawn position so
						// the clock threshold keeps moving; three bonus rows mean seven empty
						// intervals.
						WaitDestroying++;
						lastTileGeneratedPosition += ShowingTimePerTile;
						createdNoteRow++;
					}
				}
				tileRowContainer.transform.localPosition -= new Vector3(0f, Time.deltaTime * ShowingTimePerTile / IntervalOfCreatingTime, 0f);
			}
			yield return null;
		}
		// Inactive rows are skipped; the rest go back to the tile pool.
		foreach (TileRow bonusRow in listBonusTiled)
		{
			if (bonusRow.gameObject.activeSelf)
			{
				PoolManager.TilePool.Despawn(bonusRow.transform);
			}
		}
		listBonusTiled.Clear();
		// Restoring the container position puts the rows from before the bonus round back where
		// they were.
		currentTime = prevCurrentTime;
		lastTileGeneratedPosition = prevLastTileGeneratedPosition;
		createdNoteRow = prevCreatedNotedRows;
		tileRowContainer.transform.localPosition = prevPosition;
		StartCoroutine(ProcessShowingTextDesc(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("GAME_TEXT_ENDLESS_TIME")));
		UIJewel.SetActive(false);
	}

	private IEnumerator ProcessShowingTextDesc(string text)
	{
		// Replaces the score with the text for three seconds; UITier is hidden and not brought
		// back here.
		textScore.gameObject.SetActive(false);
		UITier.SetActive(false);
		textDesc.gameObject.SetActive(true);
		textDesc.text = text;
		yield return new WaitForSeconds(3f);
		textScore.gameObject.SetActive(true);
		textDesc.gameObject.SetActive(false);
	}

	private void ResetData()
	{
		MonoSingleton<UIManager>.Inst.WatchedADInGamePlay = false;
		currentTime = 0f;
		createdNoteRow = 0;
		curBPM = MonoSingleton<SongParser>.Inst.bpm;
		IntervalOfCreatingTime = GetDurationOfSingleNote(curBPM);
		// The first spawn adds one more row height to this start value.
		lastTileGeneratedPosition = GetCanvasScaleHeight() + ShowingTimePerTile * 2f;
		tileRowContainer.transform.localPosition = Vector3.zero;
		tier = -1;
		UITier.SetActive(false);
		UIJewel.SetActive(false);
		textScore.gameObject.SetActive(true);
		textDesc.gameObject.SetActive(false);
		// SetCurScore adds, so curScore is zeroed first and the call with 0 only refreshes the
		// label and plays its pulse.
		curScore = 0;
		SetCurScore(0);
		clearRow = 0;
		for (int i = 0; i < 3; i++)
		{
			ObjTierStar[i].SetActive(false);
			ObjTierCrown[i].SetActive(false);
		}
		MonoSingleton<SongParser>.Inst.ResetData();
	}

	public void OnPressButtonStart(GameMode gameMode)
	{
		objButtonStartCancel.SetActive(false);
		// GameLoop starts once per session; later presses after a pause or restart only set
		// isPlaying, which the running loop picks up. The gameMode argument is ignored after the
		// first start.
		if (retryCount == 0 && !isPausing)
		{
			this.gameMode = gameMode;
			StartCoroutine(GameLoop());
		}
		// The pet voice plays on the first start and after a restart, but not when resuming from a
		// pause.
		if (!isPausing)
		{
			PlayPetSound();
		}
		isPausing = false;
		isPlaying = true;
	}

	private void PlayPetSound()
	{
		// Offsets from Voice_01 by the tile's Voice minus one; Voice 3 plays the enum value two
		// after Voice_01.
		SoundSFX.Play(SFXIndex.Voice_01 + (MonoSingleton<TileData>.Inst.dicTileSheetData[MonoSingleton<PlayerDataManager>.Inst.TileIndex].Voice - 1));
	}

	public float GetDurationOfSingleNote(float bpm)
	{
		// Scales singleKeyDuration by 120 / bpm: with singleKeyDuration 0.5, bpm 120 gives 0.5 s
		// and bpm 150 gives 0.4 s.
		return MonoSingleton<SongParser>.Inst.singleKeyDuration / (bpm / 120f);
	}

	public double ChangeIntervalForCurBPM(double time)
	{
		// Equals time * 120 / curBPM because singleKeyDuration cancels; 1.0 at curBPM 160 becomes
		// 0.75.
		return time / MonoSingleton<SongParser>.Inst.singleKeyDuration * GetDurationOfSingleNote(curBPM);
	}

	public void SetCurScore(int value)
	{
		// Adds value rather than replacing, then updates the label and plays a 0.2 s scale pulse.
		curScore += value;
		textScore.text = curScore.ToString();
		Sequence s = DOTween.Sequence();
		s.Append(textScore.transform.DOScale(1.2f, 0.1f));
		s.Append(textScore.transform.DOScale(1f, 0.1f));
		s.Play();
	}

	public void SetOrgScore(int value)
	{
		orgScore += value;
	}

	public bool IsClearRow(int row)
	{
		return clearRow == row;
	}

	public void IncreaseClearRow(int value)
	{
		// Upgrade points are checked at clearRow before value advances it.
		if (MonoSingleton<SongParser>.Inst.GetUpgradePointOfTier(clearRow))
		{
			subTier++;
			tier++;
			if (tier < 6)
			{
				// Jewels per tier are 3, 4, then 5 for tiers 2 to 5, for 27 over six upgrades.
				SaveJewel(GetJewelCountAboutTier(tier));
				upgradeTier = StartCoroutine(EffectUpgradeTier());
				Debug.Log("TIER : " + tier);
			}
			if (gameMode == GameMode.Normal)
			{
				// Normal mode: the first three upgrades add bpmIncrementPerLoop to bpm each time,
				// then rushBPM plus one rush increment per further upgrade. With bpm 120 and
				// increment 10, subTier 0, 1 and 2 give 130, 140 and 150.
				curBPM = ((subTier >= 3) ? (MonoSingleton<SongParser>.Inst.rushBPM + (float)(subTier - 2) * MonoSingleton<SongParser>.Inst.rushBPMIncrementPerLoop) : (MonoSingleton<SongParser>.Inst.bpm + (float)(subTier + 1) * MonoSingleton<SongParser>.Inst.bpmIncrementPerLoop));
			}
			else if (gameMode == GameMode.Endless)
			{
				// Endless mode climbs from rushBPM by one rush increment per upgrade.
				curBPM = MonoSingleton<SongParser>.Inst.rushBPM + (float)(subTier + 1) * MonoSingleton<SongParser>.Inst.rushBPMIncrementPerLoop;
			}
			IntervalOfCreatingTime = GetDurationOfSingleNote(curBPM);
			// Prevents a spawn burst: with 40 rows made and the interval falling from 0.5 to 0.4,
			// a clock near 20 would pass each threshold from 16 up and spawn a row every frame
			// until about row 50.
			currentTime = IntervalOfCreatingTime * createdNoteRow;
		}
		clearRow += value;
	}

	public void FailGame()
	{
		StartCoroutine(ProcessGameFail());
	}

	private IEnumerator ProcessGameFail()
	{
		// Stops the clock and scroll at once, then after two seconds opens the continue popup with
		// RestartGame as its callback.
		SoundSFX.Play("C1");
		isPlaying = false;
		yield return new WaitForSeconds(2f);
		MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupContinueGame, RestartGame);
	}

	private void RestartGame()
	{
		retryCount++;
		TileRow tileRow = null;
		// Finds the row numbered clearRow; tileRow ends as that row or null, and the code below
		// requires such a row.
		foreach (Transform rowTransform in tileRowContainer)
		{
			tileRow = rowTransform.GetComponent<TileRow>();
			if (tileRow != null && rowTransform.GetComponent<TileRow>().currentRow == clearRow)
			{
				tileRow = rowTransform.GetComponent<TileRow>();
				break;
			}
			tileRow = null;
		}
		// Despawns active rows numbered below clearRow.
		foreach (Transform rowTransform in tileRowContainer)
		{
			TileRow row = rowTransform.GetComponent<TileRow>();
			if (row != null && rowTransform.GetComponent<TileRow>().currentRow < clearRow && row.gameObject.activeSelf)
			{
				PoolManager.TilePool.Despawn(row.transform);
			}
		}
		GameObject resumeRowObject = SpawnString.Spawn(SpawnStringType.TileRow);
		resumeRowObject.transform.SetParent(tileRowContainer);
		// This position, one row below the clear row, is then replaced by PosStartButton's world
		// position.
		resumeRowObject.transform.localPosition = new Vector3(0f, tileRow.transform.localPosition.y - ShowingTimePerTile);
		resumeRowObject.transform.localScale = one;
		TileRow resumeRow = resumeRowObject.GetComponent<TileRow>();
		// Last sibling, so the resume row draws over every other row.
		resumeRow.transform.SetAsLastSibling();
		resumeRow.SetData(null, 0, bonusTile: false, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
		resumeRow.transform.position = PosStartButton.transform.position;
		// The clear row's tiles are reset to plain tiles and its enabled tile count reset.
		for (int i = 0; i < tileRow.tiles.Count; i++)
		{
			tileRow.tiles[i].ResetTile(null, 0);
			tileRow.tiles[i].SetBaseData(bonusTile: false);
		}
		tileRow.ResetEnabledTileCount();
		// Unlike PauseGame, the resume button goes on the new row at PosStartButton.
		resumeRow.SetResumeButton();
	}

	public void PauseGame()
	{
		// Pausing is ignored during the bonus round, and before it while the clear row is not
		// spawned yet (the song's last row is cleared), as there is no row to resume from.
		if (!isBonusPlaying && clearRow < createdNoteRow)
		{
			isPlaying = false;
			// isPausing makes the next OnPressButtonStart resume without starting GameLoop or
			// playing the pet voice.
			isPausing = true;
			TileRow tileRow = null;
			foreach (Transform rowTransform in tileRowContainer)
			{
				tileRow = rowTransform.GetComponent<TileRow>();
				if (tileRow != null && rowTransform.GetComponent<TileRow>().currentRow == clearRow)
				{
					tileRow = rowTransform.GetComponent<TileRow>();
					break;
				}
				tileRow = null;
			}
			// Adds a row one row height below the clear row; here the resume button goes on the
			// clear row itself.
			GameObject pauseRowObject = SpawnString.Spawn(SpawnStringType.TileRow);
			pauseRowObject.transform.SetParent(tileRowContainer);
			pauseRowObject.transform.localPosition = new Vector3(0f, tileRow.transform.localPosition.y - ShowingTimePerTile);
			pauseRowObject.transform.localScale = one;
			TileRow pauseRow = pauseRowObject.GetComponent<TileRow>();
			pauseRow.transform.SetAsLastSibling();
			pauseRow.SetData(null, 0, bonusTile: false, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
			for (int i = 0; i < tileRow.tiles.Count; i++)
			{
				tileRow.tiles[i].ResetTile(null, 0);
				tileRow.tiles[i].SetBaseData(bonusTile: false);
			}
			tileRow.ResetEnabledTileCount();
			tileRow.SetResumeButton();
		}
	}

	public float GetCanvasScaleWidth()
	{
		// Size of the scaler's RectTransform in the canvas's own units.
		return canvasScaler.GetComponent<RectTransform>().rect.width;
	}

	public float GetCanvasScaleHeight()
	{
		return canvasScaler.GetComponent<RectTransform>().rect.height;
	}

	private Sprite GetCurrentPeriodEventBGSprite(int index)
	{
		// Any period other than Christmas uses the regular sprites; both arrays are indexed by
		// tier.
		switch (UIManager.GetCurrentPeriodEvent())
		{
		default:
			return arraySpriteBG[index];
		case PeriodEvent.Christmas:
			return arraySpriteBGEventChristmas[index];
		}
	}

	private IEnumerator ProcessFadeBG(int tier)
	{
		float duration = 1f;
		// Over one second the old background fades to half alpha while the overlay with the new
		// sprite fades from half to full; then ImgBG takes the sprite and the overlay hides.
		ImgBG.DOFade(0.5f, duration);
		ImgTierChageEffectBG.gameObject.SetActive(true);
		ImgTierChageEffectBG.sprite = GetCurrentPeriodEventBGSprite(tier);
		ImgTierChageEffectBG.color = new Color(1f, 1f, 1f, 0.5f);
		ImgTierChageEffectBG.DOFade(1f, duration);
		yield return new WaitForSeconds(duration);
		ImgBG.sprite = GetCurrentPeriodEventBGSprite(tier);
		ImgBG.color = Color.white;
		ImgTierChageEffectBG.gameObject.SetActive(false);
	}

	public void SaveJewel(int incJewel)
	{
		savedJewel += incJewel;
	}

	private int GetJewelCountAboutTier(int tier)
	{
		// Tier 0 gives 3, tier 1 gives 4, tiers 2 to 5 give 5, and any other value gives 0.
		if (tier == 0)
		{
			return 3;
		}
		if (tier == 1)
		{
			return 4;
		}
		if (tier == 2)
		{
			return 5;
		}
		if (tier == 3)
		{
			return 5;
		}
		if (tier == 4)
		{
			return 5;
		}
		if (tier != 5)
		{
			return 0;
		}
		return 5;
	}

	public IEnumerator PlayEffectDecreaseJewel()
	{
		// Must run as a coroutine; the effect lives under the canvas for 1.85 s.
		GameObject eff = UnityEngine.Object.Instantiate(EffDecreaseJewel, canvasScaler.transform);
		yield return new WaitForSeconds(1.85f);
		UnityEngine.Object.Destroy(eff);
	}

	public void PlayEffectGetJewel()
	{
		// Shows savedJewel, so SaveJewel must run first for a new total to appear.
		UIJewel.GetComponentInChildren<Text>().text = savedJewel.ToString();
		Sequence s = DOTween.Sequence();
		s.Append(UIJewel.transform.DOScale(1.5f, 0.1f));
		s.Append(UIJewel.transform.DOScale(1f, 0.1f));
		s.SetEase(Ease.InCubic);
		s.Play();
	}

	public void OnPressButtonStartCancel()
	{
		MonoSingleton<SceneControlManager>.Inst.LoadScene(SceneType.Lobby);
	}
}
