using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens each popup from the prefab at Resources "Popup/" + PopupType and keeps the open ones in a
/// stack. Popups and the stack outlive scene loads.
/// </summary>
public class PopupManager : MonoSingleton<PopupManager>
{
    List<Popup> listPopup = new List<Popup>();

    public Popup CurrentPopup
    {
        get { return listPopup.Count > 0 ? listPopup[listPopup.Count - 1] : null; }
    }

    public PopupType CurrentPopupType
    {
        get { return listPopup.Count > 0 ? listPopup[listPopup.Count - 1].popupType : PopupType.None; }
    }

    public override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// The cancel action is never given by a caller and is not kept.
    /// </summary>
    public Popup Open(PopupType type, Action ok = null, Action cancel = null, Action close = null)
    {
        GameObject popupObject = Instantiate(Resources.Load<GameObject>("Popup/" + type));
        DontDestroyOnLoad(popupObject);

        Popup popup = popupObject.GetComponent<Popup>();
        popup.popupType = type;
        popup.actionOK = ok;
        popup.actionClose = close;
        listPopup.Add(popup);
        return popup;
    }

    /// <summary>
    /// A second close of the same popup does nothing, so its close action runs once.
    /// </summary>
    public void Close(Popup popup)
    {
        if (!listPopup.Remove(popup))
        {
            return;
        }

        Destroy(popup.gameObject);
        if (popup.actionClose != null)
        {
            popup.actionClose();
        }
    }
}
