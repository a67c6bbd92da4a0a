/*
 * Drives one pooled tile of a row: setup, touch handling, scoring and effects. ResetTile returns a
 * reused tile to a one-step, hidden state tied to a row. SetNoteData sizes it and places markers
 * for long tiles. SetBaseData may turn it into a bonus tile and shows or hides it based on
 * isTargetTile. A press on a target tile in the cleared row scores, advances the row and starts
 * PlayNotes. A press on a non-target tile at or above clearRow ends the game. Releasing a long
 * tile stops note playback and its hold effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using PathologicalGames;
using UnityEngine.SceneManagement;

public class Tile : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    List<Note> notes = new List<Note>();

    TileRow parentTileRow;
    public Image tileImage;
    public Color rightHitColor;
    Color wrongHitColor = Color.red;

    double PressedTime;
    List<int> playedNoteIndex = new List<int>();

    int currentRow;

    public bool isTargetTile { get; private set; }
    bool isBonusTile;

    int sizeOfTile;
    Coroutine playNote;
    bool PressingTile;

    List<GameObject> listLongTileSoundSpot = new List<GameObject>();
    public GameObject effClickLongTile;
    public GameObject objGradation;
    public GameObject objTextEffect;
    GameObject effBonusTile;

    Color clear = Color.clear;
    Color white = Color.white;
    Vector3 zero = Vector3.zero;
    Vector3 one = Vector3.one;
    string strPlus = "+";

    public GameObject TouchSpace;
    public GameObject TouchSpaceEmpty;
    public Image ImageTouchSpace;
    public Image ImageTouchSpaceEmpty;

    float height;
    float width;

    int tileLoopValue;

    private void Awake()
    {
        // The size read at Awake is treated as one step; long tiles multiply the height by their
        // size.
        height = GetComponent<RectTransform>().rect.height;
        width = GetComponent<RectTransform>().rect.width;
    }


    public void HideTIle()
    {
        tileImage.color = clear;
    }

    public int SetBaseData(bool bonusTile)
    {
        int bonus = 0;

        isBonusTile = bonusTile;
        // The loop is captured now, so PlayNotes later measures times against the loop this tile
        // was built in.
        tileLoopValue = MonoSingleton<SongParser>.Inst.loop;
        if (isBonusTile)
        {
            // Tiers below 2 make a bonus tile show with 1 chance in 2, otherwise 1 in 4. The
            // return of 1 reports that a bonus was placed.
            bool isLowTier = MonoSingleton<SongParser>.Inst.curMusic.Tier < 2 ? true : false;
            int randomValue = Random.Range(0, isLowTier ? 2 : 4);
            if (randomValue == 0)
            {
                tileImage.sprite = MonoSingleton<GameManager>.Inst.tileGameTextures.GetSprite(TileGameTexture.TileGameTextureType.BonusTile);
                isTargetTile = true;
                bonus = 1;
            }
        }

        if (isTargetTile)
        {
            TouchSpace.SetActive(true);
            TouchSpaceEmpty.SetActive(false);
            tileImage.color = white;
        }
        else
        {
            TouchSpace.SetActive(false);
            TouchSpaceEmpty.SetActive(true);
            tileImage.color = clear;
        }

        return bonus;
    }

    public void SetNoteData(List<Note> listNote, bool targetTile, int size, int tileIndex)
    {
        notes = listNote;
        isTargetTile = targetTile;

        sizeOfTile = size;
        float newHeight = height * sizeOfTile;
        GetComponent<RectTransform>().sizeDelta = new Vector2(width, newHeight);
        if (sizeOfTile > 1)
        {
            // Sprite lists are indexed from 1, hence tileIndex − 1.
            tileImage.sprite = MonoSingleton<TileData>.Inst.listLongTileSprite[tileIndex - 1];
            objGradation.SetActive(true);
            objGradation.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(width, newHeight);
            objGradation.transform.GetChild(1).GetComponent<RectTransform>().sizeDelta = new Vector2(1.2f, newHeight - 175);

            // Start time of this row on the scaled timeline, shifted back by one converted song
            // length per completed loop.
            double curTime = currentRow * MonoSingleton<GameManager>.Inst.IntervalOfCreatingTime
                             - MonoSingleton<GameManager>.Inst.ChangeIntervalForCurBPM(MonoSingleton<SongParser>.Inst.durationOfSong) * MonoSingleton<SongParser>.Inst.loop;

            for (int i = 0; i < notes.Count; ++i)
            {
                // Fraction of the tile's span from its start to the note, e.g. a note one creation
                // interval in, on a size-2 tile, gives 0.5. Notes at or before the start (value ≤
                // 0) get no marker.
                float value = (float)(MonoSingleton<GameManager>.Inst.ChangeIntervalForCurBPM(notes[i].Time) - curTime) / (sizeOfTile * MonoSingleton<GameManager>.Inst.IntervalOfCreatingTime);
                if (value > 0)
                {
                    GameObject soundSpot = SpawnString.Spawn(SpawnStringType.LongTileSoundSpot);
                    soundSpot.transform.SetParent(objGradation.transform.GetChild(1));
                    soundSpot.transform.localPosition = new Vector2(0, (newHeight - 52) * value);
                    soundSpot.transform.localScale = one;

                    listLongTileSoundSpot.Add(soundSpot);
                }
            }
        }
        else
        {
            tileImage.sprite = MonoSingleton<TileData>.Inst.listSingleTileSprite[tileIndex - 1];
        }
    }

    public void ResetTile(TileRow parent = null, int curRow = 0)
    {
        parentTileRow = parent;
        currentRow = curRow;
        // A default sprite from the player's chosen tile set, 1-based.
        tileImage.sprite = MonoSingleton<TileData>.Inst.listLongTileSprite[MonoSingleton<PlayerDataManager>.Inst.TileIndex - 1];
        isTargetTile = false;

        tileImage.enabled = true;
        sizeOfTile = 1;
        objGradation.SetActive(false);
        Image[] arrImage = objGradation.GetComponentsInChildren<Image>();
        foreach (var item in arrImage)
        {
            item.color = white;
        }

        HideTIle();
        objTextEffect.SetActive(false);

        effClickLongTile.SetActive(false);
        // Markers from the tile's previous use go back to the pool before the list is cleared.
        if (listLongTileSoundSpot.Count > 0)
        {
            foreach (var item in listLongTileSoundSpot)
            {
                PoolManager.TilePool.Despawn(item.transform);
            }
        }
        listLongTileSoundSpot.Clear();

        // Stops note playback left from the previous use of this pooled tile.
        if (playNote != null)
        {
            StopCoroutine(playNote);
        }

        GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);

        ImageTouchSpace.sprite = MonoSingleton<GameManager>.Inst.tileGameTextures.GetSprite(TileGameTexture.TileGameTextureType.White);
        ImageTouchSpaceEmpty.sprite = MonoSingleton<GameManager>.Inst.tileGameTextures.GetSprite(TileGameTexture.TileGameTextureType.White);
    }

    public void OnPointerDown(PointerEventData ev)
    {
        if (MonoSingleton<GameManager>.Inst.isPlaying == false)
        {
            return;
        }
        OnPointerDown();
    }

    public void OnPointerDown()
    {
        // Bonus is checked first. A tap collects a jewel and is never scored or failed. The
        // coroutine runs on GameManager, so its lifetime is not tied to this tile.
        if (isTargetTile && isBonusTile)
        {
            isTargetTile = false;
            tileImage.color = clear;
            MonoSingleton<GameManager>.Inst.StartCoroutine(PlayEffectBonusTile());
        }
        else if (isTargetTile && MonoSingleton<GameManager>.Inst.IsClearRow(currentRow))//타일을 정상적으로 누른 경우
        {
            if (sizeOfTile > 1)
            {
                // PressingTile must be set before the hold coroutine starts, or its loop would not
                // run.
                PressingTile = true;
                StartCoroutine(ProcessLongTileEffect());
            }
            else
            {
                MonoSingleton<GameManager>.Inst.SetCurScore(1);
                MonoSingleton<GameManager>.Inst.SetOrgScore(1);
                StartCoroutine(PlayEffectClickTile());
            }

            // Clearing isTargetTile before anything else can run stops a second press from scoring
            // again.
            isTargetTile = false;
            parentTileRow.DecreaseEnabledTileCount();
            parentTileRow.CheckToIncreasRow(sizeOfTile);

            playNote = StartCoroutine(PlayNotes());
        }
        else if (!isTargetTile && MonoSingleton<GameManager>.Inst.clearRow <= currentRow && !isBonusTile)// 뚫어야하는 타일이 지나간 경우 최우선순위!
        {
            tileImage.sprite = null;
            tileImage.color = wrongHitColor;

            // When the tile sits below the background bar's position, the row container slides up
            // by that gap over 0.5 s so the failed tile is visible.
            if (MonoSingleton<GameManager>.Inst.ImgBG.transform.position.y > transform.position.y) //맨 아래 바에 가려지는 타일일 경우! 타일을 위로 올려주자!
            {
                Vector3 pos = MonoSingleton<GameManager>.Inst.ImgBG.transform.position - transform.position;
                MonoSingleton<GameManager>.Inst.tileRowContainer.transform.DOLocalMoveY(MonoSingleton<GameManager>.Inst.tileRowContainer.transform.localPosition.y + transform.InverseTransformVector(pos).y, 0.5f);
            }

            StartCoroutine(ProcessTileFail(false));
            // clearRow is set to the failed row before FailGame is called.
            MonoSingleton<GameManager>.Inst.clearRow = currentRow;
            MonoSingleton<GameManager>.Inst.FailGame();
        }
    }

    public void OnPointerUp(PointerEventData ev)
    {
        OnPointerUp();
    }

    public void OnPointerUp()
    {
        // Only long tiles react to release. Ending PressingTile lets the hold coroutine award a
        // partial score, and stopping playNote silences the notes not yet played.
        if (sizeOfTile > 1)
        {
            PressingTile = false;
            if (playNote != null)
            {
                StopCoroutine(playNote);
            }
        }
    }

    /// <summary>
    /// Each frame, it plays every unplayed note whose offset from the row start is no more than the
    /// time held since the press. It ends once all notes have played; a note at the row start plays
    /// on the first frame.
    /// </summary>
    IEnumerator PlayNotes()
    {
        PressedTime = MonoSingleton<GameManager>.Inst.currentTime;
        playedNoteIndex.Clear();
        while (notes.Count > playedNoteIndex.Count)
        {
            for (int i = 0; i < notes.Count; ++i)
            {
                double curTime = currentRow * MonoSingleton<GameManager>.Inst.IntervalOfCreatingTime
                         - MonoSingleton<GameManager>.Inst.ChangeIntervalForCurBPM(MonoSingleton<SongParser>.Inst.durationOfSong) * tileLoopValue;

                if (MonoSingleton<GameManager>.Inst.ChangeIntervalForCurBPM(notes[i].Time) - curTime <= MonoSingleton<GameManager>.Inst.currentTime - PressedTime && !playedNoteIndex.Contains(i)) // 노래 시간이 타일 종류 시간보다 크거나 같으면서 플레이한 노트가 아닌경우 노트를 붙어주기
                {
                    SoundSFX.Play(notes[i].Key, false);
                    playedNoteIndex.Add(i);
                    continue;
                }
            }
            yield return null;
        }
    }

    IEnumerator ProcessLongTileEffect()
    {
        // The full possible value, size × 2 − 1, goes to the original score at once; the current
        // score gets only what the hold earns.
        MonoSingleton<GameManager>.Inst.SetOrgScore(sizeOfTile * 2 - 1);
        float width = GetComponent<RectTransform>().rect.width;
        // The parent row's height is one step here, not the tile's cached height.
        float height = parentTileRow.GetComponent<RectTransform>().rect.height;
        effClickLongTile.SetActive(true);
        effClickLongTile.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);

        float newHeight = height;
        float maxHeight = (height * sizeOfTile) + 30f;

        int score = 0;

        while (PressingTile)
        {
            // Grows by ShowingTimePerTile / IntervalOfCreatingTime per second, capped at size ×
            // height + 30. With height 100 and size 3, the cap is 330.
            newHeight += Time.deltaTime * MonoSingleton<GameManager>.Inst.ShowingTimePerTile / MonoSingleton<GameManager>.Inst.IntervalOfCreatingTime;
            newHeight = Mathf.Min(newHeight, maxHeight);
            effClickLongTile.GetComponent<RectTransform>().sizeDelta = new Vector2(width, newHeight);
            int PressedTileCount = (int)(newHeight / height);
            // At a height of 250 with a 100 step, 2 steps are held, so the score is 3; reaching
            // 300 gives 3 steps, equal to the size, for the full 5.
            score = PressedTileCount * 2 - 1;

            if (PressedTileCount == sizeOfTile)
            {
                objTextEffect.SetActive(true);
                objTextEffect.GetComponentInChildren<Text>().text = strPlus + score;
                tileImage.color = rightHitColor;
                effClickLongTile.SetActive(false);
                Image[] arrImage = objGradation.GetComponentsInChildren<Image>();
                foreach (var item in arrImage)
                {
                    item.color = rightHitColor;
                }
                break;
            }
            yield return null;
        }
        MonoSingleton<GameManager>.Inst.SetCurScore(score);
    }

    public IEnumerator ProcessTileFail(bool tileOn)
    {
        // Five 0.6 s cycles, about 3 s in all. Each cycle sets the image to !tileOn, waits 0.2 s,
        // then sets tileOn, with the extra 0.2 s wait placed before (tileOn) or after (!tileOn).
        // The gradation follows only on long tiles.
        for (int i = 0; i < 5; i++)
        {
            if (tileOn)
            {
                yield return new WaitForSeconds(0.2f);
            }
            tileImage.enabled = !tileOn;
            if (sizeOfTile > 1)
            {
                objGradation.SetActive(!tileOn);
            }
            yield return new WaitForSeconds(0.2f);
            tileImage.enabled = tileOn;
            if (sizeOfTile > 1)
            {
                objGradation.SetActive(tileOn);
            }
            if (!tileOn)
            {
                yield return new WaitForSeconds(0.2f);
            }
        }
    }

    IEnumerator PlayEffectClickTile()
    {
        // The short delay lets the press register visibly before the tile turns to the hit color.
        yield return new WaitForSeconds(0.033f);

        tileImage.color = rightHitColor;
    }

    IEnumerator PlayEffectBonusTile()
    {
        SoundSFX.Play(SFXIndex.GetBonusJewel, false);
        MonoSingleton<GameManager>.Inst.SaveJewel(1);
        MonoSingleton<GameManager>.Inst.PlayEffectGetJewel();
        yield return null;
    }
}
