/*
 * Plays the click sound after the base close runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupCredits : Popup
{
    public override void OnEventClose()
    {
        base.OnEventClose();

        SoundSFX.Play(SFXIndex.Click);
    }
}
