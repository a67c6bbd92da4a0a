using System;
using UnityEngine;

/// <summary>
/// Base of every popup opened by PopupManager; holds the actions given to Open.
/// </summary>
public class Popup : MonoBehaviour
{
    internal PopupType popupType;
    internal Action actionOK;
    internal Action actionClose;

    /// <summary>
    /// Leaves the popup stack, so the popup beneath becomes current, is destroyed, and then runs
    /// the close action.
    /// </summary>
    public virtual void OnEventClose()
    {
        MonoSingleton<PopupManager>.Inst.Close(this);
    }

    /// <summary>
    /// Runs the OK action only; the popup stays open until it is closed.
    /// </summary>
    public void OnEventOK()
    {
        if (actionOK != null)
        {
            actionOK();
        }
    }
}
