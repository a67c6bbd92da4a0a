using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives one play session: spawns tile rows ahead of the song, scrolls the container, raises tier
/// and BPM at upgrade points, and runs the bonus round when the song loops.
/// </summary>
public class GameManager : MonoSingleton<GameManager>
{
	public enum GameMode
	{
		Normal,
		Endless
	}

	/// <summary>
	/// Vertical distance in canvas units between consecutive tile rows; the container scrolls by
	/// this much per note interval.
	/// </summary>
	public readonly float ShowingTimePerTile = 285f;

	/// <summary>
	/// Seconds between two note rows at the current BPM; row n is due once currentTime passes n
	/// times this value.
	/// </summary>
	public float IntervalOfCreatingTime;

	public float curBPM;

	public float currentTime;

	[HideInInspector]
	public GameManager.GameMode gameMode;

	public Transform tileRowContainer;

	public TileRow tileRowPrefab;

	private List<Chord> ChordsOfCurrentRow;

	private int createdNoteRow;

	public int clearRow;

	private bool isPausing;

	private float lastTileGeneratedPosition = 1200f;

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
	/// -1 means no rank reached yet; IncreaseClearRow raises it to 0 at the first upgrade point,
	/// and 0 to 2 map to stars, 3 to 5 to crowns.
	/// </summary>
	public int tier = -1;

	private int subTier = -1;

	public GameObject[] ObjTierStar = new GameObject[3];

	public GameObject[] ObjTierCrown = new GameObject[3];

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

	public int retryCount
	{
		get;
		private set;
	}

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
		ResetData();
		// The pre-increment stores the new count in both the Music object and the saved array in
		// one step.
		MonoSingleton<SongData>.Inst.SetPlayCount(MonoSingleton<SongParser>.Inst.curMusic.index, ++MonoSingleton<SongParser>.Inst.curMusic.playCount);
		MonoSingleton<PlayerDataManager>.Inst.TotalPlayCount++;
		MonoSingleton<PlayerDataManager>.Inst.PlayCountForInterstitialAd++;
		AppEventManager.m_TempBox.sessionGamePlayCount++;
		MonoSingleton<AppEventManager>.Inst.SendAppEventGameStarted(MonoSingleton<SongParser>.Inst.curMusic.musicTitle, MonoSingleton<SongParser>.Inst.curMusic.index);
		MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel(9, -1, "N/A", -1);
		MonoSingleton<LocalizingStringManager>.Inst.SetFont(textDesc);
		// Six song rows are spawned up front, plus one empty row at index -1 before the first
		// note.
		int num = 6;
		// Starts the clock as if those six rows were already due, so GameLoop only spawns row 6
		// onward.
		currentTime = IntervalOfCreatingTime * (float)num;
		for (int i = -1; i < num; i++)
		{
			lastTileGeneratedPosition += ShowingTimePerTile;
			if (i == -1)
			{
				GameObject gameObject = SpawnString.Spawn(SpawnStringType.TileRow);
				gameObject.transform.SetParent(tileRowContainer);
				gameObject.transform.localPosition = zero;
				gameObject.transform.localScale = one;
				TileRow component = gameObject.GetComponent<TileRow>();
				component.transform.localPosition = new Vector3(0f, lastTileGeneratedPosition);
				component.transform.SetAsFirstSibling();
				component.SetData(null, i, bonusTile: false, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
			}
			else
			{
				ChordsOfCurrentRow = MonoSingleton<SongParser>.Inst.GetChords(createdNoteRow);
				GameObject gameObject2 = SpawnString.Spawn(SpawnStringType.TileRow);
				gameObject2.transform.SetParent(tileRowContainer);
				gameObject2.transform.localPosition = zero;
				gameObject2.transform.localScale = one;
				TileRow component2 = gameObject2.GetComponent<TileRow>();
				component2.transform.localPosition = new Vector3(0f, lastTileGeneratedPosition);
				component2.transform.SetAsFirstSibling();
				component2.SetData(ChordsOfCurrentRow, createdNoteRow, bonusTile: false, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
				createdNoteRow++;
			}
		}
		// Shifts the container down by six row heights so the pre-spawned rows start in view; e.g.
		// 6 * 285 = 1710 units.
		tileRowContainer.transform.localPosition = new Vector3(0f, (0f - ShowingTimePerTile) * (float)num, 0f);
		objButtonStartCancel.SetActive(value: true);
		if (!PlayerPrefsX.GetBool(MonoSingleton<PlayerDataManager>.Inst.KEY_IS_TUTORIAL_SHOWN))
		{
			MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupTutorial);
		}
	}

	/// <summary>
	/// Runs for the whole session; it only advances time and scrolls while isPlaying, so pausing
	/// freezes both.
	/// </summary>
	private IEnumerator GameLoop()
	{
		// Endless mode starts at rush speed, but only on the first run; a retry keeps whatever BPM
		// the tiers reached.
		if (retryCount == 0 && gameMode == GameMode.Endless)
		{
			curBPM = MonoSingleton<SongParser>.Inst.rushBPM;
			IntervalOfCreatingTime = GetDurationOfSingleNote(curBPM);
		}
		ObjTierStar[0].SetActive(value: true);
		while (true)
		{
			if (isPlaying)
			{
				currentTime += Time.deltaTime;
				// Spawns at most one row per frame, so after a long frame spawning catches up over
				// the following frames.
				if (currentTime > IntervalOfCreatingTime * (float)createdNoteRow)
				{
					bool isEndSong = MonoSingleton<SongParser>.Inst.IsEndOfSong(createdNoteRow);
					// The bonus round runs only when the song reports its end and loop equals 1.
					if (isEndSong && MonoSingleton<SongParser>.Inst.loop == 1)
					{
						isBonusPlaying = true;
						yield return StartCoroutine(ProcessBonusTime());
						isBonusPlaying = false;
						// Bonus time may leave the interval and clock out of step, so both are
						// recomputed so the next row is due at once.
						IntervalOfCreatingTime = GetDurationOfSingleNote(curBPM);
						currentTime = IntervalOfCreatingTime * (float)createdNoteRow;
						// Normal mode ends after the first bonus round; Endless falls through and
						// keeps spawning rows from the song.
						if (gameMode == GameMode.Normal)
						{
							(MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupGameResult) as UIPopupGameResult).SetData(tier, curScore, savedJewel, (int)curBPM, retryCount, GameMode.Normal);
							MonoSingleton<SceneControlManager>.Inst.LoadScene(SceneType.Lobby);
							break;
						}
					}
					ChordsOfCurrentRow = MonoSingleton<SongParser>.Inst.GetChords(createdNoteRow);
					lastTileGeneratedPosition += ShowingTimePerTile;
					GameObject Obj = SpawnString.Spawn(SpawnStringType.TileRow);
					Obj.transform.SetParent(tileRowContainer);
					Obj.transform.localPosition = zero;
					Obj.transform.localScale = one;
					TileRow component = Obj.GetComponent<TileRow>();
					component.transform.localPosition = new Vector3(0f, lastTileGeneratedPosition);
					component.transform.SetAsFirstSibling();
					component.SetData(ChordsOfCurrentRow, createdNoteRow, bonusTile: false, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
					createdNoteRow++;
				}
				// Scroll speed is one row height per note interval, so rows reach the same spot on
				// each beat at any BPM.
				tileRowContainer.transform.localPosition -= new Vector3(0f, Time.deltaTime * ShowingTimePerTile / IntervalOfCreatingTime, 0f);
			}
			yield return null;
		}
	}

	private IEnumerator EffectUpgradeTier()
	{
		UITier.SetActive(value: true);
		textScore.gameObject.SetActive(value: false);
		UIJewel.SetActive(value: true);
		PlayEffectGetJewel();
		// Tiers 0 to 2 light a star and change the background; tiers 3 to 5 hide the stars and
		// light crown tier % 3.
		if (tier < 3)
		{
			if (arraySpriteBG.Length > tier)
			{
				StartCoroutine(ProcessFadeBG(tier));
			}
			ObjTierStar[tier].SetActive(value: true);
			GameObject gameObject = UnityEngine.Object.Instantiate(EffStarOn, ObjTierStar[tier].transform);
			gameObject.transform.localPosition = Vector3.zero;
			yield return new WaitForSeconds(1f);
			UnityEngine.Object.Destroy(gameObject);
		}
		else if (tier < 6)
		{
			GameObject[] objTierStar = ObjTierStar;
			foreach (GameObject gameObject2 in objTierStar)
			{
				gameObject2.SetActive(value: false);
			}
			ObjTierCrown[tier % 3].SetActive(value: true);
			GameObject gameObject3 = UnityEngine.Object.Instantiate(EffCrownOn, ObjTierCrown[tier % 3].transform);
			gameObject3.transform.localPosition = Vector3.zero;
			yield return new WaitForSeconds(1f);
			UnityEngine.Object.Destroy(gameObject3);
		}
		yield return new WaitForSeconds(2f);
		UITier.SetActive(value: false);
		textScore.gameObject.SetActive(value: true);
		UIJewel.SetActive(value: isBonusPlaying);
	}

	/// <summary>
	/// Spawns bonus rows past the song end, then restores the clock, row counter, spawn position
	/// and container position saved on entry so the song resumes where it stopped.
	/// </summary>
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
		UIJewel.SetActive(value: true);
		UITier.SetActive(value: false);
		float prevCurrentTime = currentTime;
		float prevLastTileGeneratedPosition = lastTileGeneratedPosition;
		int prevCreatedNotedRows = createdNoteRow;
		Vector3 prevPosition = tileRowContainer.transform.localPosition;
		int WaitDestroying = 0;
		int bonusTileCount = 0;
		// Fixed target of bonus tiles: 18 when the song's saved tier is below 2, otherwise 8.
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
				if (currentTime > IntervalOfCreatingTime * (float)createdNoteRow)
				{
					if (bonusTileCount < settedBonusTileCount)
					{
						lastTileGeneratedPosition += ShowingTimePerTile;
						createdNoteRow++;
						GameObject gameObject = SpawnString.Spawn(SpawnStringType.TileRow);
						gameObject.transform.SetParent(tileRowContainer);
						gameObject.transform.localPosition = zero;
						gameObject.transform.localScale = one;
						TileRow component = gameObject.GetComponent<TileRow>();
						component.transform.localPosition = new Vector3(0f, lastTileGeneratedPosition);
						component.transform.SetAsFirstSibling();
						// SetData returns the number of tiles in the row, so the count can
						// overshoot the target by part of a row.
						bonusTileCount += component.SetData(null, createdNoteRow, bonusTile: true, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
						listBonusTiled.Add(component);
						Debug.Log("bonusTileCOunt = " + bonusTileCount);
						createdBonusRowCount++;
					}
					else
					{
						WaitDestroying++;
						lastTileGeneratedPosition += ShowingTimePerTile;
						createdNoteRow++;
					}
				}
				tileRowContainer.transform.localPosition -= new Vector3(0f, Time.deltaTime * ShowingTimePerTile / IntervalOfCreatingTime, 0f);
			}
			yield return null;
		}
		foreach (TileRow item in listBonusTiled)
		{
			if (item.gameObject.activeSelf)
			{
				PoolManager.TilePool.Despawn(item.transform);
			}
		}
		listBonusTiled.Clear();
		currentTime = prevCurrentTime;
		lastTileGeneratedPosition = prevLastTileGeneratedPosition;
		createdNoteRow = prevCreatedNotedRows;
		tileRowContainer.transform.localPosition = prevPosition;
		StartCoroutine(ProcessShowingTextDesc(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("GAME_TEXT_ENDLESS_TIME")));
		UIJewel.SetActive(value: false);
	}

	private IEnumerator ProcessShowingTextDesc(string text)
	{
		textScore.gameObject.SetActive(value: false);
		UITier.SetActive(value: false);
		textDesc.gameObject.SetActive(value: true);
		textDesc.text = text;
		yield return new WaitForSeconds(3f);
		textScore.gameObject.SetActive(value: true);
		textDesc.gameObject.SetActive(value: false);
	}

	private void ResetData()
	{
		MonoSingleton<UIManager>.Inst.WatchedADInGamePlay = false;
		currentTime = 0f;
		createdNoteRow = 0;
		curBPM = MonoSingleton<SongParser>.Inst.bpm;
		IntervalOfCreatingTime = GetDurationOfSingleNote(curBPM);
		// The first row starts two row heights above the top of the canvas, so rows scroll in from
		// off screen.
		lastTileGeneratedPosition = GetCanvasScaleHeight() + ShowingTimePerTile * 2f;
		tileRowContainer.transform.localPosition = Vector3.zero;
		tier = -1;
		UITier.SetActive(value: false);
		UIJewel.SetActive(value: false);
		textScore.gameObject.SetActive(value: true);
		textDesc.gameObject.SetActive(value: false);
		curScore = 0;
		SetCurScore(0);
		clearRow = 0;
		for (int i = 0; i < 3; i++)
		{
			ObjTierStar[i].SetActive(value: false);
			ObjTierCrown[i].SetActive(value: false);
		}
		MonoSingleton<SongParser>.Inst.ResetData();
	}

	public void OnPressButtonStart(GameMode gameMode)
	{
		objButtonStartCancel.SetActive(value: false);
		// The loop coroutine is started only once per session; a resume or retry just sets
		// isPlaying again.
		if (retryCount == 0 && !isPausing)
		{
			this.gameMode = gameMode;
			StartCoroutine(GameLoop());
		}
		if (!isPausing)
		{
			PlayPetSound();
		}
		isPausing = false;
		isPlaying = true;
	}

	private void PlayPetSound()
	{
		SoundSFX.Play(SFXIndex.Voice_01 + ((int)(MonoSingleton<TileData>.Inst.dicTileSheetData[MonoSingleton<PlayerDataManager>.Inst.TileIndex].Voice) - 1));
	}

	public float GetDurationOfSingleNote(float bpm)
	{
		// Scales the parsed key duration, taken at 120 BPM, to the given tempo; e.g. 0.5 s at 180
		// BPM gives 0.5 / 1.5 = 0.333 s.
		return MonoSingleton<SongParser>.Inst.singleKeyDuration / (bpm / 120f);
	}

	public double ChangeIntervalForCurBPM(double time)
	{
		// Converts a time written at the parser's base key duration into the current tempo.
		return time / (double)MonoSingleton<SongParser>.Inst.singleKeyDuration * (double)GetDurationOfSingleNote(curBPM);
	}

	/// <summary>
	/// Adds value to the score rather than setting it; 0 just refreshes the label and plays the
	/// pulse.
	/// </summary>
	public void SetCurScore(int value)
	{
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
		// The upgrade check uses clearRow before this call adds value.
		if (MonoSingleton<SongParser>.Inst.GetUpgradePointOfTier(clearRow))
		{
			subTier++;
			tier++;
			if (tier < 6)
			{
				SaveJewel(GetJewelCountAboutTier(tier));
				upgradeTier = StartCoroutine(EffectUpgradeTier());
				Debug.Log("TIER : " + tier);
			}
			if (gameMode == GameMode.Normal)
			{
				// subTier 0 to 2 add bpmIncrementPerLoop steps to the base BPM; from 3 on speed
				// continues from rushBPM, e.g. subTier 4 gives rushBPM + 2 *
				// rushBPMIncrementPerLoop.
				curBPM = ((subTier >= 3) ? (MonoSingleton<SongParser>.Inst.rushBPM + (float)(subTier - 2) * MonoSingleton<SongParser>.Inst.rushBPMIncrementPerLoop) : (MonoSingleton<SongParser>.Inst.bpm + (float)(subTier + 1) * MonoSingleton<SongParser>.Inst.bpmIncrementPerLoop));
			}
			else if (gameMode == GameMode.Endless)
			{
				curBPM = MonoSingleton<SongParser>.Inst.rushBPM + (float)(subTier + 1) * MonoSingleton<SongParser>.Inst.rushBPMIncrementPerLoop;
			}
			IntervalOfCreatingTime = GetDurationOfSingleNote(curBPM);
			// Rebases the clock so changing the interval neither spawns a burst of rows nor stalls
			// spawning.
			currentTime = IntervalOfCreatingTime * (float)createdNoteRow;
		}
		clearRow += value;
	}

	public void FailGame()
	{
		StartCoroutine(ProcessGameFail());
	}

	private IEnumerator ProcessGameFail()
	{
		SoundSFX.Play("C1");
		isPlaying = false;
		yield return new WaitForSeconds(2f);
		MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupContinueGame, RestartGame);
	}

	/// <summary>
	/// Clears rows below the current clear row, blanks the tiles of that row and puts a resume row
	/// at the start button position.
	/// </summary>
	private void RestartGame()
	{
		retryCount++;
		TileRow tileRow = null;
		foreach (Transform item in tileRowContainer)
		{
			tileRow = item.GetComponent<TileRow>();
			if (tileRow != null && item.GetComponent<TileRow>().currentRow == clearRow)
			{
				tileRow = item.GetComponent<TileRow>();
				break;
			}
			tileRow = null;
		}
		foreach (Transform item2 in tileRowContainer)
		{
			TileRow component = item2.GetComponent<TileRow>();
			// Only active rows are despawned, so rows already back in the pool are not returned
			// twice.
			if (component != null && item2.GetComponent<TileRow>().currentRow < clearRow && component.gameObject.activeSelf)
			{
				PoolManager.TilePool.Despawn(component.transform);
			}
		}
		GameObject gameObject = SpawnString.Spawn(SpawnStringType.TileRow);
		gameObject.transform.SetParent(tileRowContainer);
		gameObject.transform.localPosition = new Vector3(0f, tileRow.transform.localPosition.y - ShowingTimePerTile);
		gameObject.transform.localScale = one;
		TileRow component2 = gameObject.GetComponent<TileRow>();
		component2.transform.SetAsLastSibling();
		component2.SetData(null, 0, bonusTile: false, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
		component2.transform.position = PosStartButton.transform.position;
		for (int i = 0; i < tileRow.tiles.Count; i++)
		{
			tileRow.tiles[i].ResetTile(null, 0);
			tileRow.tiles[i].SetBaseData(bonusTile: false);
		}
		tileRow.ResetEnabledTileCount();
		component2.SetResumeButton();
	}

	public void PauseGame()
	{
		// Pausing is ignored during the bonus round, and before it while the clear row is not
		// spawned yet (the song's last row is cleared), as there is no row to resume from.
		if (!isBonusPlaying && clearRow < createdNoteRow)
		{
			isPlaying = false;
			isPausing = true;
			TileRow tileRow = null;
			foreach (Transform item in tileRowContainer)
			{
				tileRow = item.GetComponent<TileRow>();
				if (tileRow != null && item.GetComponent<TileRow>().currentRow == clearRow)
				{
					tileRow = item.GetComponent<TileRow>();
					break;
				}
				tileRow = null;
			}
			GameObject gameObject = SpawnString.Spawn(SpawnStringType.TileRow);
			gameObject.transform.SetParent(tileRowContainer);
			gameObject.transform.localPosition = new Vector3(0f, tileRow.transform.localPosition.y - ShowingTimePerTile);
			gameObject.transform.localScale = one;
			TileRow component = gameObject.GetComponent<TileRow>();
			component.transform.SetAsLastSibling();
			component.SetData(null, 0, bonusTile: false, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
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
		return canvasScaler.GetComponent<RectTransform>().rect.width;
	}

	public float GetCanvasScaleHeight()
	{
		return canvasScaler.GetComponent<RectTransform>().rect.height;
	}

	private Sprite GetCurrentPeriodEventBGSprite(int index)
	{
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
		ImgBG.DOFade(0.5f, duration);
		ImgTierChageEffectBG.gameObject.SetActive(value: true);
		ImgTierChageEffectBG.sprite = GetCurrentPeriodEventBGSprite(tier);
		ImgTierChageEffectBG.color = new Color(1f, 1f, 1f, 0.5f);
		ImgTierChageEffectBG.DOFade(1f, duration);
		yield return new WaitForSeconds(duration);
		ImgBG.sprite = GetCurrentPeriodEventBGSprite(tier);
		ImgBG.color = Color.white;
		ImgTierChageEffectBG.gameObject.SetActive(value: false);
	}

	public void SaveJewel(int incJewel)
	{
		savedJewel += incJewel;
	}

	/// <summary>
	/// Jewels per reached tier: 3, 4, then 5 for tiers 2 to 5; any other tier gives 0.
	/// </summary>
	private int GetJewelCountAboutTier(int tier)
	{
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
		GameObject eff = UnityEngine.Object.Instantiate(EffDecreaseJewel, canvasScaler.transform);
		yield return new WaitForSeconds(1.85f);
		UnityEngine.Object.Destroy(eff);
	}

	public void PlayEffectGetJewel()
	{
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
