/*
 * Replaces the attached Image's sprite with the one set for the current period event, if such a
 * sprite exists.
 */
using UnityEngine;

[RequireComponent (typeof(UnityEngine.UI.Image))]

public class UIReplaceSpriteByPeriodEvent : MonoBehaviour {

	public Sprite[] replaceSprites = new Sprite[1];

	// Use this for initialization
	public void Start ()
	{
		UnityEngine.UI.Image image = GetComponent<UnityEngine.UI.Image> ();

		if (image) {
			int periodEventIndex = (int)UIManager.GetCurrentPeriodEvent();
			// Event value 0 keeps the default sprite, and value n uses slot n - 1, so event 2 uses
			// replaceSprites[1]. An empty slot or one past the array end also keeps the default.
			if (periodEventIndex > 0 && periodEventIndex - 1 < replaceSprites.Length && replaceSprites[periodEventIndex - 1] != null) {
				image.sprite = replaceSprites [periodEventIndex - 1];
			}
		}
	}
}
