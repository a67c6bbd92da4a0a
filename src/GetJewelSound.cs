/*
 * Plays a jewel sound effect offset from the first jewel entry by index.
 */
using UnityEngine;

public class GetJewelSound : MonoBehaviour {
    public void PlaySoundGetJewel(int index)
    {
        SoundSFX.Play(SFXIndex.getjewel_first + index, false);
    }
}
