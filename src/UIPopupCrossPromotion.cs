/*
 * Closes the popup, then opens a fixed download link through Application.OpenURL.
 */
using UnityEngine;

public class UIPopupCrossPromotion : Popup
{
    private readonly string downloadLink = "https://go.onelink.me/app/8aa54870";

    // Use this for initialization
    private void Start()
    {
    }

    public void OnPressCrossPromotion()
    {
        OnEventClose();

        Application.OpenURL(downloadLink);
    }
}
