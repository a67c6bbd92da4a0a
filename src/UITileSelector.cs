/*
 * A lobby widget showing the player's selected tile sprite and name. Pressing it opens the tile
 * collection popup and registers Refresh as that popup's selection callback, so the widget updates
 * when a new tile is chosen.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITileSelector : MonoBehaviour {

    public Image imgSelectedTile;
    public Text textSelectedTileName;

	void Start () {
		MonoSingleton<LocalizingStringManager>.Inst.SetFont (textSelectedTileName);

        Refresh();
    }

    public void Refresh()
    {
        // Tile indices start at 1, so tile n reads sprite n - 1.
        imgSelectedTile.sprite = MonoSingleton<TileData>.Inst.listLobbyTileSprite[MonoSingleton<PlayerDataManager>.Inst.TileIndex - 1];
        textSelectedTileName.text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("CAT_NAME_" + MonoSingleton<PlayerDataManager>.Inst.TileIndex);
    }

	void Update () {
	}

	public void OnPressTileSelect()
	{
		SoundSFX.Play (SFXIndex.Click);

        UIPopupTileCollection popupTileCollection = MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupTileCollection) as UIPopupTileCollection;
        popupTileCollection.onEventTileSelectedCallBack = Refresh;
    }
}
