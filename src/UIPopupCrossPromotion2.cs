/*
 * Closes the popup, then opens the download link that dicUrl maps to the key string passed in by a
 * button; closing also plays the click sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPopupCrossPromotion2 : Popup
{
    private readonly Dictionary<string, string> dicUrl = new Dictionary<string, string>
    {
        {"MatchHero", "https://go.onelink.me/app/d94becd2"},
        {"GrowTower", "https://go.onelink.me/app/f3a3ebb0"},
        {"CandyBlast", "https://go.onelink.me/wcry/57011eb3"},
        {"GumFly", "https://go.onelink.me/gEBN/b091e84a"},
        {"LoveEmoji", "https://go.onelink.me/app/b9de5cd4"},
        {"Rich", "https://go.onelink.me/app/b000871b"}
    };

    // Use this for initialization
    private void Start()
    {
    }

    public override void OnEventClose()
    {
        SoundSFX.Play(SFXIndex.Click);

        base.OnEventClose();
    }

    public void OnPressCrossPromotion(string name)
    {
        OnEventClose();

        // A key missing from dicUrl throws KeyNotFoundException after the popup has already
        // closed.
        Application.OpenURL(dicUrl[name]);
    }
}
