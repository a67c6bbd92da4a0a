/*
 * Builds the song catalogue in Awake: one Music per serialized TextAsset, numbered from 1 and
 * filled from the SongSheet resource and localized titles, then overlaid with per-player values
 * saved as PlayerPrefsX arrays. listMusic keeps file order, so song index n is listMusic[n - 1],
 * and dicMusic maps each index to the same objects. Each setter changes one song and rewrites that
 * field's whole saved array, so every saved array stays in listMusic order.
 */
using System.Collections.Generic;
using UnityEngine;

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
		// Requires dataArray to have at least as many entries as listMusicFile.
		for (int i = 0; i < listMusicFile.Count; i++)
		{
			Music music = new Music();
			music.index = i + 1;
			music.musicFile = listMusicFile[i];
			music.price = songDatas.dataArray[i].Price;
			music.IsLocked = songDatas.dataArray[i].Locked == 1;
			music.playCount = 0;
			music.Tag = songDatas.dataArray[i].Tag;
			music.stepOpen = songDatas.dataArray[i].Stepopen;
			music.listIndex = i + 1;
			// During Christmas, songs 146 to 150 get listIndex index - 150, that is -4 to 0 (148
			// gives -2); every other song keeps listIndex equal to index.
			if (currentPeriodEvent == PeriodEvent.Christmas && music.index >= 146 && music.index <= 150)
			{
				music.listIndex = music.index - 150;
			}
			music.musicTitle = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("SONG_TITLE_" + music.index);
			music.musicComposer = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("SONG_COMPOSER_" + music.index);
			dicMusic.Add(music.index, music);
			listMusic.Add(music);
		}
		// Saved arrays override values entry by entry in list order; a shorter array leaves later
		// songs at their defaults, and an array longer than listMusic throws at its first extra
		// entry.
		int[] highestScores = PlayerPrefsX.GetIntArray(KEY_LIST_HIGHEST_SCORE);
		for (int i = 0; i < highestScores.Length; i++)
		{
			listMusic[i].HighestScore = highestScores[i];
		}
		int[] tiers = PlayerPrefsX.GetIntArray(KEY_LIST_TIER);
		for (int i = 0; i < tiers.Length; i++)
		{
			listMusic[i].Tier = tiers[i];
		}
		// Saved lock flags replace the sheet's Locked values for the songs they cover.
		bool[] lockFlags = PlayerPrefsX.GetBoolArray(KEY_LIST_LOCK);
		for (int i = 0; i < lockFlags.Length; i++)
		{
			listMusic[i].IsLocked = lockFlags[i];
		}
		int[] playCounts = PlayerPrefsX.GetIntArray(KEY_LIST_PLAY_COUNT);
		for (int i = 0; i < playCounts.Length; i++)
		{
			listMusic[i].playCount = playCounts[i];
		}
		bool[] likeFlags = PlayerPrefsX.GetBoolArray(KEY_LIST_LIKE);
		for (int i = 0; i < likeFlags.Length; i++)
		{
			listMusic[i].IsLike = likeFlags[i];
		}
	}

	public void SetHighestScore(int index, int value)
	{
		// index is the 1-based song index.
		listMusic[index - 1].HighestScore = value;
		List<int> highestScores = new List<int>();
		foreach (Music music in listMusic)
		{
			highestScores.Add(music.HighestScore);
		}
		PlayerPrefsX.SetIntArray(KEY_LIST_HIGHEST_SCORE, highestScores.ToArray());
	}

	public void SetTier(int index, int value)
	{
		listMusic[index - 1].Tier = value;
		List<int> tiers = new List<int>();
		foreach (Music music in listMusic)
		{
			tiers.Add(music.Tier);
		}
		PlayerPrefsX.SetIntArray(KEY_LIST_TIER, tiers.ToArray());
	}

	public void SetLock(int index, bool value)
	{
		listMusic[index - 1].IsLocked = value;
		List<bool> lockFlags = new List<bool>();
		foreach (Music music in listMusic)
		{
			lockFlags.Add(music.IsLocked);
		}
		PlayerPrefsX.SetBoolArray(KEY_LIST_LOCK, lockFlags.ToArray());
	}

	public void SetPlayCount(int index, int value)
	{
		listMusic[index - 1].playCount = value;
		List<int> playCounts = new List<int>();
		foreach (Music music in listMusic)
		{
			playCounts.Add(music.playCount);
		}
		PlayerPrefsX.SetIntArray(KEY_LIST_PLAY_COUNT, playCounts.ToArray());
	}

	public void SaveSongLike()
	{
		// IsLike is set directly on Music, so this writes the current flags of all songs at once.
		List<bool> likeFlags = new List<bool>();
		foreach (Music music in listMusic)
		{
			likeFlags.Add(music.IsLike);
		}
		PlayerPrefsX.SetBoolArray(KEY_LIST_LIKE, likeFlags.ToArray());
	}

	public int GetTotalScore()
	{
		int totalScore = 0;
		for (int i = 0; i < listMusic.Count; i++)
		{
			totalScore += listMusic[i].HighestScore;
		}
		return totalScore;
	}

	public void SetAllUnlockExceptStepOpen()
	{
		foreach (Music music in dicMusic.Values)
		{
			// Unlocks each locked song whose stepOpen is 0; dicMusic and listMusic hold the same
			// objects, so listMusic[music.index - 1] is the song checked.
			if (music.IsLocked && music.stepOpen == 0)
			{
				listMusic[music.index - 1].IsLocked = false;
			}
		}
		// Saves all lock flags even if none changed; songs with any other stepOpen keep their
		// state.
		List<bool> lockFlags = new List<bool>();
		foreach (Music music in listMusic)
		{
			lockFlags.Add(music.IsLocked);
		}
		PlayerPrefsX.SetBoolArray(KEY_LIST_LOCK, lockFlags.ToArray());
	}
}
