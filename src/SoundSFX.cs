/*
 * Maps SFXIndex values to clip names in a static table built once by the static constructor, and
 * passes playback on to SoundManager. Play accepts an index or a raw clip name. PlayCap uses
 * SoundManager's capped playback under a group ID, and PlayCapDelay runs PlayCap after a wait
 * through a coroutine on a MonoBehaviour the caller supplies. An index with no entry in the table
 * is logged and returns null instead of playing anything.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundSFX
{
    /// <summary>
    /// The keys are SFXIndex values cast to int. Dictionary.Add throws on a repeated key, which
    /// would make the static constructor fail and every later use of SoundSFX throw
    /// TypeInitializationException.
    /// </summary>
    static Dictionary<int, string> dicString;

    static SoundSFX()
    {
        dicString = new Dictionary<int, string>();
        dicString.Add((int)SFXIndex.UIButtonLobby, "mcpt_common_click");
        dicString.Add((int)SFXIndex.PlayStart, "mcpt_lobby_play");
        dicString.Add((int)SFXIndex.JewelGetSmall, "mcpt_lobby_jewel_get_01");
        dicString.Add((int)SFXIndex.JewelGetNormal, "mcpt_lobby_jewel_get_02");
        dicString.Add((int)SFXIndex.JewelGetLarge, "mcpt_lobby_jewel_get_03");
        dicString.Add((int)SFXIndex.JewelUse, "mcpt_lobby_use_jewel");
        dicString.Add((int)SFXIndex.InGameContinueGetRide, "mcpt_ingame_popup_revive");
        dicString.Add((int)SFXIndex.InGameBonusTimeStart, "mcpt_ingame_bonus_time_start");
        dicString.Add((int)SFXIndex.InGameBonusTimeGetTile, "mcpt_ingame_bonus_time_tile_get");
        dicString.Add((int)SFXIndex.ResultPopup, "mcpt_result_popup_default");
        dicString.Add((int)SFXIndex.ResultStarGetOne, "mcpt_result_popup_star_01");
        dicString.Add((int)SFXIndex.ResultStarGetTwo, "mcpt_result_popup_star_02");
        dicString.Add((int)SFXIndex.ResultStarGetThree, "mcpt_result_popup_star_03");
        dicString.Add((int)SFXIndex.ResultCrownGetOne, "mcpt_result_popup_crown_01");
        dicString.Add((int)SFXIndex.ResultCrownGetTwo, "mcpt_result_popup_crown_02");
        dicString.Add((int)SFXIndex.ResultCrownGetThree, "mcpt_result_popup_crown_03");

        dicString.Add((int)SFXIndex.Tile0, "mcpt_ingame_start_cat");
        dicString.Add((int)SFXIndex.Tile1, "mcpt_ingame_start_dog");
        dicString.Add((int)SFXIndex.Tile2, "mcpt_ingame_start_cat_2");
        dicString.Add((int)SFXIndex.Tile3, "mcpt_ingame_start_cat_3");
        dicString.Add((int)SFXIndex.Tile4, "mcpt_ingame_start_cat_4");
        dicString.Add((int)SFXIndex.Tile5, "mcpt_ingame_start_hamster");
        dicString.Add((int)SFXIndex.Tile6, "mcpt_ingame_start_panda");
        dicString.Add((int)SFXIndex.Tile7, "mcpt_ingame_start_rabbit");
        dicString.Add((int)SFXIndex.Tile8, "mcpt_ingame_start_shark");
        dicString.Add((int)SFXIndex.Tile9, "mcpt_ingame_start_turtle");
        dicString.Add((int)SFXIndex.Tile10, "mcpt_ingame_start_cat_5");
        dicString.Add((int)SFXIndex.Tile11, "mcpt_ingame_start_cat_6");
        dicString.Add((int)SFXIndex.Tile12, "mcpt_ingame_start_cat_7");
        dicString.Add((int)SFXIndex.Tile13, "mcpt_ingame_start_dog_2");
        dicString.Add((int)SFXIndex.Tile14, "mcpt_ingame_start_dog_3");
        dicString.Add((int)SFXIndex.Tile15, "mcpt_ingame_start_cat_8");
        dicString.Add((int)SFXIndex.Tile16, "mcpt_ingame_start_bird");
        dicString.Add((int)SFXIndex.MusicSelect, "mcpt_lobby_signal");
        dicString.Add((int)SFXIndex.MusicSelectChristmas, "mcpt_lobby_signal_xmas");
    }

    /// <summary>
    /// The return value is whatever SoundManager.PlaySFX returns for the mapped clip name.
    /// </summary>
    public static AudioSource Play(SFXIndex index, bool loop = false, float delay = 0f, SoundManager.SongCallBack endCallBack = null)
    {
        if (!dicString.ContainsKey((int)index))
        {
            Debug.Log("not set sound index");
            return null;
        }

        return SoundManager.PlaySFX(dicString[(int)index], loop, delay, float.MaxValue, float.MaxValue, default(Vector3), endCallBack);
    }

    /// <summary>
    /// This overload skips the table, so any clip name is passed through without a check.
    /// </summary>
    public static AudioSource Play(string clipName, bool loop = false, float delay = 0f, SoundManager.SongCallBack endCallBack = null)
    {
        return SoundManager.PlaySFX(clipName, loop, delay, float.MaxValue, float.MaxValue, default(Vector3), endCallBack);
    }

    public static AudioSource PlayCap(SFXIndex index, string cappedId = null)
    {
        if (!dicString.ContainsKey((int)index))
        {
            Debug.Log("not set sound index");
            return null;
        }

        // Without an explicit cap ID, the clip's group name from SoundManager is used, so clips in
        // the same group share one cap.
        if (string.IsNullOrEmpty(cappedId))
        {
            cappedId = SoundManager.Instance.GetGroupName(dicString[(int)index]);
        }

        return SoundManager.PlayCappedSFX(dicString[(int)index], cappedId, float.MaxValue, float.MaxValue, default(Vector3));
    }

    static System.Collections.IEnumerator ProcessPlayCapDelay(float delay, SFXIndex index, string cappedId = null)
    {
        yield return new WaitForSeconds(delay);

        PlayCap(index, cappedId);
    }

    /// <summary>
    /// The coroutine belongs to the given object, so if that object is disabled or destroyed before
    /// the delay ends, Unity stops the coroutine and the sound never plays.
    /// </summary>
    public static void PlayCapDelay(MonoBehaviour mono, float delay, SFXIndex index, string cappedId = null)
    {
        mono.StartCoroutine(ProcessPlayCapDelay(delay, index, cappedId));
    }
}
