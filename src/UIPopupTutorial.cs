/*
 * Runs a timed tutorial. It shows the first frame for 2.5 seconds, turns on bg2 for another 2.5,
 * then closes itself and records that the tutorial was shown.
 */
using UnityEngine;
using System.Collections;

public class UIPopupTutorial : Popup
{
    public GameObject bg2;

	void Start () {
		StartCoroutine(ProcessTutorial());
	}

	IEnumerator ProcessTutorial() {

		bg2.SetActive(false);
		yield return new WaitForSeconds(2.5f);

		bg2.SetActive(true);
		yield return new WaitForSeconds(2.5f);

        OnEventClose();
	}

	public override void OnEventClose ()
	{
		base.OnEventClose ();

		PlayerPrefsX.SetBool(MonoSingleton<PlayerDataManager>.Inst.KEY_IS_TUTORIAL_SHOWN, true);
	}
}
