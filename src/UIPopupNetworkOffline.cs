/*
 * Offline notice popup; closing it also plays the click sound.
 */
using UnityEngine;

public class UIPopupNetworkOffline : Popup
{
    public override void OnEventClose()
    {
        base.OnEventClose();
        SoundSFX.Play(SFXIndex.Click);
    }
}
