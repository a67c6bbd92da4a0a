/// <summary>
/// Holds one note's key, time and duration, which are set only together through SetData.
/// </summary>
public class Note
{
	public string Key
	{
		get;
		private set;
	}

	public double Time
	{
		get;
		private set;
	}

	public double Duration
	{
		get;
		private set;
	}

	public void SetData(string key, double time, double duration)
	{
		Key = key;
		Time = time;
		Duration = duration;
	}
}
