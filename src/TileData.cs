/*
 * Loads the TileSheet asset into one record per tile, held in a list in sheet order and in a
 * dictionary by each row's Index. It then overlays saved unlocks and ad counts from PlayerPrefsX
 * arrays. The setters change one record by 1-based list position and save the whole array again.
 * OwnedTile looks up by the sheet's Index field, so the two agree when rows are stored in Index
 * order starting at 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TileSheetCustomData
{
    public int Index;
    public TileData.TileLockType LockType;
    public int Price;
    public int Voice;
    public int Tag;
    public int AdCount;

    public TileSheetCustomData(TileSheetData tileSheetData)
    {
        Index = tileSheetData.Index;
        Price = tileSheetData.Price;
        Voice = tileSheetData.Voice;
        Tag = tileSheetData.Tag;
        AdCount = tileSheetData.Count;
        // The sheet's lock text must match a TileLockType member name, or Enum.Parse throws.
        LockType = (TileData.TileLockType)Enum.Parse(typeof(TileData.TileLockType), tileSheetData.Locktype);
    }
}

public class TileData : MonoSingleton<TileData>
{
    public enum TileLockType
    {
        None = -1,
        Free = 0,
        Ad,
        Jewel,
    }

    public List<Sprite> listLobbyTileSprite;
    public List<Sprite> listSingleTileSprite;
    public List<Sprite> listLongTileSprite;

    [HideInInspector]
    public TileSheet tileDatas;
    private List<TileSheetCustomData> listTileSheetData = new List<TileSheetCustomData>();
    public Dictionary<int, TileSheetCustomData> dicTileSheetData = new Dictionary<int, TileSheetCustomData>();

    private readonly string KEY_LIST_LOCK = "TileLock";
    private readonly string KEY_LIST_AD_COUNT = "TileAdCount";

    public override void Awake()
    {
        tileDatas = Resources.Load<TileSheet>("TileSheet");
        for (int x = 0; x < tileDatas.dataArray.Length; ++x)
        {
            listTileSheetData.Add(new TileSheetCustomData(tileDatas.dataArray[x]));
            // A repeated Index in the sheet makes Dictionary.Add throw.
            dicTileSheetData.Add(tileDatas.dataArray[x].Index, listTileSheetData[x]);
        }

        int[] lockArr = PlayerPrefsX.GetIntArray(KEY_LIST_LOCK, -1, tileDatas.dataArray.Length);
        for (int i = 0; i < lockArr.Length; ++i)
        {
            // An entry of -1 means no saved value and keeps the sheet's lock type. Only a saved
            // Free is applied; any other saved value leaves the sheet default.
            if (lockArr[i] == -1)
            {
                lockArr[i] = (int)listTileSheetData[i].LockType;
            }
            else if (lockArr[i] == (int)TileLockType.Free)
            {
                listTileSheetData[i].LockType = TileLockType.Free;
            }
        }

        int[] adCountArr = PlayerPrefsX.GetIntArray(KEY_LIST_AD_COUNT, -1, tileDatas.dataArray.Length);
        for (int i = 0; i < adCountArr.Length; ++i)
        {
            if (adCountArr[i] == -1)
            {
                listTileSheetData[i].AdCount = listTileSheetData[i].AdCount;
            }
            else
            {
                // A saved count replaces the sheet's count; -1 keeps the sheet value.
                listTileSheetData[i].AdCount = adCountArr[i];
            }
        }
    }

    public void SetUnlock(int index)
    {
        listTileSheetData[index - 1].LockType = TileLockType.Free;

        List<int> lockArr = new List<int>();
        for (int i = 0; i < listTileSheetData.Count; ++i)
        {
            lockArr.Add((int)listTileSheetData[i].LockType);
        }
        PlayerPrefsX.SetIntArray(KEY_LIST_LOCK, lockArr.ToArray());
    }


    public void SetUnlockForAdCount(int index, int count)
    {
        listTileSheetData[index - 1].AdCount = count;
        List<int> adCountArr = new List<int>();
        for (int i = 0; i < listTileSheetData.Count; ++i)
        {
            adCountArr.Add(listTileSheetData[i].AdCount);
        }
        PlayerPrefsX.SetIntArray(KEY_LIST_AD_COUNT, adCountArr.ToArray());
    }

    public int GetSheetAdCount(int index)
    {
        // Returns the sheet's original count, not the saved AdCount.
        return tileDatas.dataArray[index - 1].Count;
    }


    public bool OwnedTile(int index)
    {
        // A missing Index counts as not owned.
        if (dicTileSheetData.ContainsKey(index) && dicTileSheetData[index].LockType == TileLockType.Free)
            return true;
        else
            return false;
    }
}
