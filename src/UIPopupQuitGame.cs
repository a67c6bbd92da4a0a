/*
 * Popup type adding no members to what Popup provides.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupQuitGame : Popup
{
}
