/*
 * A popup that lists tiles from the tile sheet data in key order. The first key reuses the
 * template row already in the scene. Later keys clone it under the same parent, skipping keys
 * above the lobby sprite count. All rows are stored by key for later lookup. Selecting a tile
 * clears the old row's highlight, shows the new name and calls the opener's callback. Pressing a
 * locked tile briefly shows that tile's name and then fades back to the current one.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public class UIPopupTileCollection : Popup
{
	/// <summary>
	/// Reset to zero both when the popup starts and when it closes.
	/// </summary>
	public static int PackagePopupOpendCount = 0;

    public Text TextCurrentTileName;
    public ItemListTile BaseItemListTile;
    public GameObject ObjComingSoon;

    public System.Action onEventTileSelectedCallBack;

    private int currentSelectedTileIndex;
    private Tweener TweenerTileNameFade;

    private Dictionary<int, ItemListTile> dicItemListTiles = new Dictionary<int, ItemListTile>();

    void Start() {
		List<int> keys = MonoSingleton<TileData>.Inst.dicTileSheetData.Keys.ToList();
		// Sorting makes rows appear in ascending key order and lets the lowest key take the
		// template row.
		keys.Sort();

		PackagePopupOpendCount = 0;

		currentSelectedTileIndex = MonoSingleton<PlayerDataManager>.Inst.TileIndex;
		MonoSingleton<LocalizingStringManager>.Inst.SetFont(TextCurrentTileName);
		TextCurrentTileName.text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("CAT_NAME_" + currentSelectedTileIndex);

        bool isFirstTile = true;
        foreach(int key in keys) {
			if(isFirstTile) {
				BaseItemListTile.SetData(key, this);
                isFirstTile = false;
                dicItemListTiles.Add(key, BaseItemListTile);
			} else {
				// Keys above the lobby sprite count get no row; with 8 sprites, key 9 is skipped.
				// The first key is exempt from this check.
				if(key > MonoSingleton<TileData>.Inst.listLobbyTileSprite.Count) {
					continue;
				}
				GameObject itemListClone = Instantiate(BaseItemListTile.gameObject);
                itemListClone.transform.SetParent(BaseItemListTile.transform.parent, false);
				itemListClone.GetComponent<ItemListTile>().SetData(key, this);
                dicItemListTiles.Add(key, itemListClone.GetComponent<ItemListTile>());
			}
		}
        // Keeps the coming-soon item after all the cloned rows.
        ObjComingSoon.transform.SetAsLastSibling();

        MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADPrompt(AppEventManager.AdPlacement.Tile_Unlock);
	}

    public void Refresh()
    {
        foreach(ItemListTile item in dicItemListTiles.Values)
        {
            item.SetData(item.Index, this);
        }
    }

    public void OnEventTileSelectedCallBack()
    {
        if (TweenerTileNameFade != null && TweenerTileNameFade.IsPlaying())
        {
            TweenerTileNameFade.Kill(false);
        }
        TextCurrentTileName.color = Color.white;

        // Uses the index saved before the change, so the previous tile's highlight is cleared.
        // That index must have a row, or the dictionary lookup throws.
        dicItemListTiles[currentSelectedTileIndex].SelectedTile(false);

        // The new selection is read back from player data, so the caller must store it there
        // before calling this method.
        currentSelectedTileIndex = MonoSingleton<PlayerDataManager>.Inst.TileIndex;
        TextCurrentTileName.text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("CAT_NAME_" + currentSelectedTileIndex);

        if(onEventTileSelectedCallBack != null)
        {
            onEventTileSelectedCallBack();
        }
    }

	public override void OnEventClose ()
	{
        PackagePopupOpendCount = 0;

		SoundSFX.Play (SFXIndex.Click);

		base.OnEventClose ();
	}

    public void OnPressSelectLockedTile(int selectedTileIndex)
    {
        if (TweenerTileNameFade != null && TweenerTileNameFade.IsPlaying())
        {
            TweenerTileNameFade.Kill(false);
        }
        TextCurrentTileName.color = Color.white;

        // Fades out over 2.2 seconds, and on completion resets the colour and restores the current
        // selection's name. Kill(false) does not complete the old tween, so a tween killed early
        // never runs this restore.
        TweenerTileNameFade = TextCurrentTileName.DOFade(0, 2.2f).SetEase(Ease.InCubic).OnComplete(delegate()
        {
            TextCurrentTileName.color = Color.white;
            TextCurrentTileName.text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("CAT_NAME_" + currentSelectedTileIndex);
        });
        // Set after the tween starts. The tween changes only the colour, so this locked tile's
        // name is the text that fades out.
        TextCurrentTileName.text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("CAT_NAME_" + selectedTileIndex);
    }
}
