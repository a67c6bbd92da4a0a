/*
 * Holds one song's catalogue data and per-player state; SongData fills the fields from the song
 * sheet and saved arrays, and each property just reads and writes its backing field.
 */
using UnityEngine;

public class Music
{
	public enum MusicLockType
	{
		Free,
		AD,
		Jewel,
		Star,
		Crown
	}

	public int index;

	public TextAsset musicFile;

	public string musicTitle;

	public string musicComposer;

	public int Tag;

	private int highestScore;

	/// <summary>
	/// -1 until a tier is saved; GameManager's bonus round uses 18 tiles while this is below 2.
	/// </summary>
	private int tier = -1;

	public int price;

	private bool isLocked;

	private bool isLike;

	private MusicLockType lockType;

	public int playCount;

	public int stepOpen;

	public int listIndex;

	public int HighestScore
	{
		get
		{
			return highestScore;
		}
		set
		{
			highestScore = value;
		}
	}

	public int Tier
	{
		get
		{
			return tier;
		}
		set
		{
			tier = value;
		}
	}

	public bool IsLocked
	{
		get
		{
			return isLocked;
		}
		set
		{
			isLocked = value;
		}
	}

	public bool IsLike
	{
		get
		{
			return isLike;
		}
		set
		{
			isLike = value;
		}
	}

	public MusicLockType LockType
	{
		get
		{
			return lockType;
		}
		set
		{
			lockType = value;
		}
	}
}
