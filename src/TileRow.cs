/*
 * Drives one row of tiles in the tapping game. SetData resets the row's tiles, gives each chord's
 * notes to the tile at the chord's Row index, and spaces the tiles across the canvas width. It
 * then starts a per-frame coroutine that compares the row's position with the container's parent
 * to detect a missed row, despawn the row to the pool, or count the row as cleared.
 * enabledTileCount links these checks: it starts at the chord count and drops through
 * DecreaseEnabledTileCount, and zero means the row is done. Row -1 is the start row, whose buttons
 * begin play in normal or endless mode or resume it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TileRow : MonoBehaviour
{   
    /// <summary>
    /// Indexed by column: a chord's Row value selects the tile that receives its notes.
    /// </summary>
    public List<Tile> tiles;
    bool isBonusTile;

    /// <summary>
    /// Tiles in this row still to be handled. A positive value lets the miss check fire, and zero
    /// or below allows despawning and counting the row as cleared.
    /// </summary>
    int enabledTileCount;
    int TileIndex;
    public GameObject buttonStartNormal, buttonStartEndless;
    List<Chord> chords = new List<Chord>();

    public int currentRow { get; private set; }
    /// <summary>
    /// The largest SizeOfTile among the row's chords, never below 1. It stretches the despawn
    /// threshold in ProcessTile.
    /// </summary>
    [HideInInspector] public int longestTileSize = 1;

    /// <summary>
    /// Returns the sum of SetBaseData results over every tile in the row.
    /// </summary>
    public int SetData(List<Chord> listChord, int row, bool bonusTile, int tileIndex)
    {
        int maxRow = 0;

        this.chords = listChord;
        this.currentRow = row;
        this.isBonusTile = bonusTile;
        this.TileIndex = tileIndex;
        this.longestTileSize = 1;

        // Every tile is reset first, so tiles reused from the pool keep no notes from an earlier
        // row.
        for(int i = 0; i < this.tiles.Count; i++)
        {
            this.tiles[i].ResetTile(this, this.currentRow);
        }

        if (this.chords != null)
        {
            this.enabledTileCount = this.chords.Count;

            for (int i = 0; i < this.chords.Count; i++)
            {
                int tileRow = this.chords[i].Row;
                // The chord's Row must be a valid index into tiles.
                this.tiles[tileRow].SetNoteData(this.chords[i].Notes, true, this.chords[i].SizeOfTile, this.TileIndex);
                this.longestTileSize = Mathf.Max(this.longestTileSize, this.chords[i].SizeOfTile);
            }
        }

        // Column width is a quarter of the canvas scale width. With a width of 1080, the columns
        // are 270 wide and tile i sits at x = -405 + 270·i, giving -405, -135, 135 and 405.
        var canvasScaleWidth = GameManager.Inst.GetCanvasScaleWidth() / 4f;
        for (int i = 0; i < this.tiles.Count; i++)
        {
            this.tiles[i].transform.localPosition = new Vector3(-(canvasScaleWidth + (canvasScaleWidth * 0.5f)) + (i * canvasScaleWidth), 0 , 0);
            maxRow += this.tiles[i].SetBaseData(this.isBonusTile);
        }      

        // Row -1 marks the start row, which shows the start buttons.
        if (this.currentRow == -1)
        {
            SetStartButton();
        }

        // A new ProcessTile coroutine starts on every SetData call and loops once per frame.
        StartCoroutine(ProcessTile());

        return maxRow;
    }

    public void ResetBonusTile()
    {
        for(int i = 0; i < this.tiles.Count; i++)
        {
            // TileIndex is used as one-based, so it must be at least 1 to select a sprite.
            this.tiles[i].tileImage.sprite = TileData.Inst.listSingleTileSprite[PlayerDataManager.Inst.TileIndex - 1];
            this.tiles[i].ResetTile(null, 0);
        }
    }

    public void ResetEnabledTileCount()
    {
        enabledTileCount = 0;
    }

    public void CheckToIncreasRow(int sizeOfTile = 1)
    {
        // Credits a cleared row only when no enabled tiles remain.
        if (enabledTileCount == 0)
        {
            GameManager.Inst.IncreaseClearRow(sizeOfTile);
        }
    }

    IEnumerator ProcessTile ()
    {
        // Row height is read once, when the coroutine starts.
        var height = GetComponent<RectTransform>().rect.height;

        while (true)
        {
            var checkFailurPos = transform.position;
            // This offset, height times the longest tile size, serves as the despawn threshold, so
            // a row holding a long tile is despawned later.
            checkFailurPos.y += (height * this.longestTileSize);

            var checkDestroyPos = transform.position;
            checkDestroyPos.y += height;

            // The row has reached its own height above the container's parent while tiles are
            // still enabled in play, which means a tile was missed. The container slides back by the
            // offset from the background image so the missed row comes back into view; the fail
            // stops play, so the miss is not counted again while the row slides back.
            if (GameManager.Inst.tileRowContainer.parent.position.y > transform.TransformPoint(checkDestroyPos).y
                 && enabledTileCount > 0 && GameManager.Inst.isPlaying)
            {
                var diff = GameManager.Inst.ImgBG.transform.position - transform.position;
                GameManager.Inst.tileRowContainer.transform.DOLocalMoveY(GameManager.Inst.tileRowContainer.transform.localPosition.y + transform.InverseTransformVector(diff).y, 0.5f);

                foreach (var tile in this.tiles)
                {
                    // Every tile in the row, not only the missed one, runs its fail routine.
                    StartCoroutine(tile.ProcessTileFail(true));
                }

                GameManager.Inst.FailGame();
            }

            // Only a fully handled row that has passed its extended threshold returns to the tile
            // pool.
            if (GameManager.Inst.tileRowContainer.parent.position.y > transform.TransformPoint(checkFailurPos).y
                && enabledTileCount <= 0)
            {
                PathologicalGames.PoolManager.TilePool.Despawn(this.gameObject.transform);
            }

            // Checked every frame. CheckToIncreasRow acts only when enabledTileCount is 0, and it
            // passes the default size of 1.
            if (GameManager.Inst.IsClearRow(currentRow))
            {
                CheckToIncreasRow();
            }

            yield return null;
        }
    }

    public void DecreaseEnabledTileCount()
    {
        this.enabledTileCount--;
    }

    void GameStart (GameManager.GameMode gameMode)
    {
        // Reports step 4 of the initial launch funnel before play starts.
        AppEventManager.Inst.SendAppEventInitialLaunchFunnel(4);

        GameManager.Inst.OnPressButtonStart(gameMode);

        if (this.chords != null)
        {
            for (int i = 0; i < this.chords.Count; i++)
            {
                var row = this.chords[i].Row;
                // Pressing a start button also presses every target tile in this row.
                if (this.tiles[row].isTargetTile)
                {
                    this.tiles[row].OnPointerDown();
                }
            }
        }

        buttonStartNormal.SetActive(false);
        buttonStartEndless.SetActive(false);
    }

    public void OnPressButtonGameStart ()
    {
        // Only normal mode clears the first-play-of-session flag; endless mode leaves it set.
        PlayerDataManager.Inst.IsFirstPlayBySession = false;
        GameStart(GameManager.GameMode.Normal);
    }

    public void OnPressButtonGameStartEndlessMode()
    {
        GameStart(GameManager.GameMode.Endless);
    }

    public void SetStartButton ()
    {
        buttonStartNormal.SetActive(true);
        buttonStartEndless.SetActive(true);

        // The endless button stays hidden for a first-time player on the session's first play.
        if (PlayerDataManager.Inst.IsFirstPlayer && PlayerDataManager.Inst.IsFirstPlayBySession)
        {
            buttonStartEndless.SetActive(false);
        }

        var buttonTexts = buttonStartNormal.transform.GetComponentsInChildren<Text>();
        foreach(var buttonText in buttonTexts)
        {
            buttonText.gameObject.SetActive(true);
        }
        
        // Tiles in the start row are hidden only when none of its chords is longer than one tile.
        if (this.longestTileSize == 1)
        {
            for(int i = 0; i < this.tiles.Count; i++)
            {
                this.tiles[i].HideTIle();
            }
        }
    }

    public void SetResumeButton()
    {
        buttonStartNormal.SetActive(true);
        buttonStartEndless.SetActive(false);

        var buttonTexts = buttonStartNormal.transform.GetComponentsInChildren<Text>();
        foreach (var buttonText in buttonTexts)
        {           
            // Only child texts named "TextMode" are hidden, so the resume button keeps its other
            // labels.
            if (buttonText.name == "TextMode")
            {
                buttonText.gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < this.tiles.Count; i++)
        {
            this.tiles[i].HideTIle();
        }
    }

    /// <summary>
    /// When the row returns to the pool, its tiles are cleared with no owner row and row 0.
    /// </summary>
    public void OnDespawned ()
    {
        for(int i = 0; i < this.tiles.Count; i++)
        {
            this.tiles[i].ResetTile(null, 0);
        }
    }
}
