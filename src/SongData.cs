using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds Music entries from the song sheet and restores saved per-song values, stored as arrays in
/// song order.
/// </summary>
public class SongData : MonoSingleton<SongData>
{
	[SerializeField]
	private List<TextAsset> listMusicFile;

	private SongSheet songDatas;

	public SongSheet SongDatas => songDatas;

	public Dictionary<int, Music> dicMusic = new Dictionary<int, Music>();

	private List<Music> listMusic = new List<Music>();

	private readonly string KEY_LIST_HIGHEST_SCORE = "ListHighestScore";

	private readonly string KEY_LIST_TIER = "ListTier";

	private readonly string KEY_LIST_LOCK = "ListLock";

	private readonly string KEY_LIST_PLAY_COUNT = "ListPlayCount";

	private readonly string KEY_LIST_LIKE = "ListLike";

	public override void Awake()
	{
		songDatas = Resources.Load<SongSheet>("SongSheet");
		PeriodEvent currentPeriodEvent = UIManager.GetCurrentPeriodEvent();
		for (int i = 0; i < listMusicFile.Count; i++)
		{
			Music music = new Music();
			// Indexes are 1-based; the setters below read listMusic[index - 1].
			music.index = i + 1;
			music.musicFile = listMusicFile[i];
			music.price = songDatas.dataArray[i].Price;
			music.IsLocked = ((songDatas.dataArray[i].Locked == 1) ? true : false);
			music.playCount = 0;
			music.Tag = songDatas.dataArray[i].Tag;
			music.stepOpen = songDatas.dataArray[i].Stepopen;
			music.listIndex = i + 1;
			// During the Christmas event songs 146 to 150 get listIndex -4 to 0, below every other
			// song's listIndex.
			if (currentPeriodEvent == PeriodEvent.Christmas && music.index >= 146 && music.index <= 150)
			{
				music.listIndex = music.index - 150;
			}
			music.musicTitle = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("SONG_TITLE_" + music.index);
			music.musicComposer = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("SONG_COMPOSER_" + music.index);
			dicMusic.Add(music.index, music);
			listMusic.Add(music);
		}
		int[] intArray = PlayerPrefsX.GetIntArray(KEY_LIST_HIGHEST_SCORE);
		// Saved arrays may be shorter than the song list, and songs past their end keep sheet
		// defaults; a longer array would index past listMusic.
		for (int j = 0; j < intArray.Length; j++)
		{
			listMusic[j].HighestScore = intArray[j];
		}
		int[] intArray2 = PlayerPrefsX.GetIntArray(KEY_LIST_TIER);
		for (int k = 0; k < intArray2.Length; k++)
		{
			listMusic[k].Tier = intArray2[k];
		}
		bool[] boolArray = PlayerPrefsX.GetBoolArray(KEY_LIST_LOCK);
		for (int l = 0; l < boolArray.Length; l++)
		{
			// Saved lock flags override the sheet's Locked value.
			listMusic[l].IsLocked = boolArray[l];
		}
		int[] intArray3 = PlayerPrefsX.GetIntArray(KEY_LIST_PLAY_COUNT);
		for (int m = 0; m < intArray3.Length; m++)
		{
			listMusic[m].playCount = intArray3[m];
		}
		bool[] boolArray2 = PlayerPrefsX.GetBoolArray(KEY_LIST_LIKE);
		for (int n = 0; n < boolArray2.Length; n++)
		{
			listMusic[n].IsLike = boolArray2[n];
		}
	}

	/// <summary>
	/// Each setter rewrites the whole saved array, so all songs are stored again on every change.
	/// </summary>
	public void SetHighestScore(int index, int value)
	{
		listMusic[index - 1].HighestScore = value;
		List<int> list = new List<int>();
		foreach (Music item in listMusic)
		{
			list.Add(item.HighestScore);
		}
		int[] value2 = list.ToArray();
		PlayerPrefsX.SetIntArray(KEY_LIST_HIGHEST_SCORE, value2);
	}

	public void SetTier(int index, int value)
	{
		listMusic[index - 1].Tier = value;
		List<int> list = new List<int>();
		foreach (Music item in listMusic)
		{
			list.Add(item.Tier);
		}
		int[] value2 = list.ToArray();
		PlayerPrefsX.SetIntArray(KEY_LIST_TIER, value2);
	}

	public void SetLock(int index, bool value)
	{
		listMusic[index - 1].IsLocked = value;
		List<bool> list = new List<bool>();
		foreach (Music item in listMusic)
		{
			list.Add(item.IsLocked);
		}
		bool[] value2 = list.ToArray();
		PlayerPrefsX.SetBoolArray(KEY_LIST_LOCK, value2);
	}

	public void SetPlayCount(int index, int value)
	{
		listMusic[index - 1].playCount = value;
		List<int> list = new List<int>();
		foreach (Music item in listMusic)
		{
			list.Add(item.playCount);
		}
		int[] value2 = list.ToArray();
		PlayerPrefsX.SetIntArray(KEY_LIST_PLAY_COUNT, value2);
	}

	/// <summary>
	/// Like flags are changed directly on Music objects, and this saves them all at once.
	/// </summary>
	public void SaveSongLike()
	{
		List<bool> list = new List<bool>();
		foreach (Music item in listMusic)
		{
			list.Add(item.IsLike);
		}
		bool[] value = list.ToArray();
		PlayerPrefsX.SetBoolArray(KEY_LIST_LIKE, value);
	}

	public int GetTotalScore()
	{
		int num = 0;
		for (int i = 0; i < listMusic.Count; i++)
		{
			num += listMusic[i].HighestScore;
		}
		return num;
	}

	public void SetAllUnlockExceptStepOpen()
	{
		foreach (Music value in dicMusic.Values)
		{
			if (value.IsLocked && value.stepOpen == 0)
			{
				listMusic[value.index - 1].IsLocked = false;
			}
		}
		List<bool> list = new List<bool>();
		foreach (Music item in listMusic)
		{
			list.Add(item.IsLocked);
		}
		bool[] value2 = list.ToArray();
		PlayerPrefsX.SetBoolArray(KEY_LIST_LOCK, value2);
	}
}
