/*
 * Builds the lobby's scrollable song list for either the Music tab or the Like tab. The Music tab
 * shows every song in listIndex order plus a trailing "new" item. The Like tab shows only liked
 * songs plus a trailing item. Each row is 152 units tall, and the content height is set from the
 * row count. When the list is re-enabled with the static dirty flag set, Refresh rebinds the Music
 * rows in place or rebuilds the Like rows.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class UIListMusic : MonoBehaviour
{
    public GameObject prefabItemListMusic;
    public GameObject prefabItemListMusicNew;
    public GameObject prefabItemListMusicLike;
    public RectTransform content;
    public UILobby.TabMenu tabMenu;

    /// <summary>
    /// Holds only the Like tab's spawned rows, so CreateLikeList can destroy them before it
    /// rebuilds. The Music list never fills it.
    /// </summary>
    private List<GameObject> objLists = new List<GameObject>();
    /// <summary>
    /// Static so other screens can mark likes as changed. The like list clears it when it rebuilds.
    /// </summary>
    public static bool likeMusicDirtyChanged = false;

    void Start()
    {
        if (tabMenu == UILobby.TabMenu.Music)
            CreateMusicList();
        else if (tabMenu == UILobby.TabMenu.Like)
            CreateLikeList();
    }

    private void CreateMusicList()
    {
        var songCount = MonoSingleton<SongData>.Inst.dicMusic.Count;
        var sortedList = MonoSingleton<SongData>.Inst.dicMusic.OrderBy(i => i.Value.listIndex).ToList();

        foreach (var item in sortedList)
        {
            GameObject goItemListMusic = Instantiate(prefabItemListMusic, content);
            goItemListMusic.GetComponent<ItemListMusic>().SetData(item.Value.index, tabMenu);
        }
        Instantiate(prefabItemListMusicNew, content);
        // The height allows two rows beyond the songs, so 10 songs give (10 + 2) * 152 = 1824.
        content.sizeDelta = new Vector2(0, (songCount + 2) * 152f);
    }

    private void CreateLikeList()
    {
        for (int i = 0; i < objLists.Count; i++)
        {
            // Unity defers Destroy to the end of the frame, so the old rows still exist briefly
            // while the new ones are added.
            Destroy(objLists[i]);
        }
        objLists.Clear();

        var index = 0;

        foreach (var item in MonoSingleton<SongData>.Inst.dicMusic.Values)
        {
            if (item.IsLike)
            {
                GameObject goItemListMusic = Instantiate(prefabItemListMusic, content);
                goItemListMusic.GetComponent<ItemListMusic>().SetData(item.index, tabMenu);
                index++;
                objLists.Add(goItemListMusic);
            }
        }
        objLists.Add(Instantiate(prefabItemListMusicLike, content));
        // One extra row is counted for the trailing item, so 3 liked songs give 4 * 152 = 608.
        content.sizeDelta = new Vector2(0, (index + 1) * 152f);
    }

    void OnEnable()
    {
        // Only update list when 'Like' music changed
        if (!likeMusicDirtyChanged) return;

        Refresh();
    }

    public void Refresh()
    {
        if (tabMenu == UILobby.TabMenu.Music)
        {
            var index = 0;
            // Music rows are rebound in place rather than recreated, each with its own stored
            // index. This branch leaves the dirty flag set; only the Like branch clears it.
            foreach (var item in content.GetComponentsInChildren<ItemListMusic>())
            {
                item.SetData(item.Index, tabMenu);
                index++;
            }
        }
        else if (tabMenu == UILobby.TabMenu.Like)
        {
            CreateLikeList();
            likeMusicDirtyChanged = false;
        }
    }
}
