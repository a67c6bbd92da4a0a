/*
 * Popup holding a description text; closing it also plays the click sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupSomethingNew : Popup
{
    public Text TextDesc;

    public override void OnEventClose()
    {
        base.OnEventClose();
        SoundSFX.Play(SFXIndex.Click);
    }
}
