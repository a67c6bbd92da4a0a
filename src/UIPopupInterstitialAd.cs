/*
 * Popup type that adds nothing to the base popup's behaviour.
 */
using UnityEngine;

public class UIPopupInterstitialAd : Popup {

}
