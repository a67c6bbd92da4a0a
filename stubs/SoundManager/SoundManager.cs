// Stand-in for the SoundManager plug-in (global class). There is no audio device here: each clip it is asked to
// play is logged instead (nothing while offTheSFX), and no AudioSource is returned.
using UnityEngine;

public class SoundManager
{
    public delegate void SongCallBack();

    private static SoundManager instance;

    public bool offTheSFX;

    static SoundManager()
    {
        EngineHost.ResetHooks += () => instance = null;
    }

    public static SoundManager Instance
    {
        get { return instance ?? (instance = new SoundManager()); }
    }

    // The end callback runs at once: no clip plays for any length of time here.
    public static AudioSource PlaySFX(string clipName, bool looping = false, float delay = 0f, float volume = float.MaxValue, float pitch = float.MaxValue, Vector3 location = default(Vector3), SongCallBack runOnEndFunction = null)
    {
        if (!Instance.offTheSFX)
            Debug.Log("SFX " + clipName + (looping ? " (loop)" : string.Empty) + (delay > 0f ? " after " + delay + "s" : string.Empty));
        if (runOnEndFunction != null)
            runOnEndFunction();
        return null;
    }

    public static AudioSource PlayCappedSFX(string clipName, string cappedID, float volume = float.MaxValue, float pitch = float.MaxValue, Vector3 location = default(Vector3))
    {
        if (!Instance.offTheSFX)
            Debug.Log("SFX " + clipName + " (cap " + cappedID + ")");
        return null;
    }

    // No clip groups are set up here.
    public string GetGroupName(string clipName)
    {
        return string.Empty;
    }
}
